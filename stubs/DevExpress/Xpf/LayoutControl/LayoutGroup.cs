// Stand-in for the DevExpress WPF controls: a titled group of a layout control's items.
using System.Windows.Controls;

namespace DevExpress.Xpf.LayoutControl
{
    /// <summary>
    /// A GroupBox: Header is its title.
    /// </summary>
    public class LayoutGroup : GroupBox
    {
    }
}
