// Stand-in for the DevExpress WPF controls: a bar button that raises ItemClick when clicked.
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
    /// <summary>
    /// A Button: in a ToolBarControl it is clicked itself; in TableView.RowCellMenuCustomizations
    /// the grid shows it as a MenuItem that runs its Command and raises its ItemClick.
    /// </summary>
    public class BarButtonItem : Button
    {
        public event ItemClickEventHandler ItemClick;

        internal void RaiseItemClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs());
        }

        protected override void OnClick()
        {
            // Raises Click and runs Command.
            base.OnClick();
            RaiseItemClick();
        }
    }
}
