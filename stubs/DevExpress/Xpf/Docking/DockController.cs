// Stand-in for the DevExpress WPF controls: hides and shows a dock layout's panels.
using System.Windows;

namespace DevExpress.Xpf.Docking
{
    /// <summary>
    /// Works on the panel's Visibility: its LayoutGroup gives a collapsed panel no room.
    /// </summary>
    public class DockController
    {
        /// <summary>
        /// Collapses the panel; the side it would be hidden at does not matter here.
        /// </summary>
        public void Hide(LayoutPanel panel, System.Windows.Controls.Dock dock)
        {
            panel.Visibility = Visibility.Collapsed;
        }

        public void Restore(LayoutPanel panel)
        {
            panel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the panel and focuses it.
        /// </summary>
        public void Activate(LayoutPanel panel)
        {
            panel.Visibility = Visibility.Visible;
            panel.Focus();
        }

        public void Dock(LayoutPanel panel)
        {
            panel.Visibility = Visibility.Visible;
        }
    }
}
