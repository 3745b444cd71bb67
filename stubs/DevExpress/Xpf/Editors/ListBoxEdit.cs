// Stand-in for the DevExpress WPF controls: a plain list box.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public class ListBoxEdit : ListBox
    {
    }
}
