// Stand-in for the DevExpress WPF controls: the host of a dock layout (a LayoutGroup as its content).
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking
{
    public class DockLayoutManager : ContentControl
    {
        public DockLayoutManager()
        {
            DockController = new DockController();
        }

        /// <summary>
        /// Hides and shows the layout's panels.
        /// </summary>
        public DockController DockController { get; }
    }
}
