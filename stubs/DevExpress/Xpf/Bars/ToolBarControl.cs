// Stand-in for the DevExpress WPF controls: a plain tool bar.
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
    public class ToolBarControl : ToolBar
    {
    }
}
