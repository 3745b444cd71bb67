// Stand-in for the DevExpress WPF controls: a tool bar and its buttons.
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
    public class ItemClickEventArgs : EventArgs
    {
    }

    public class ToolBarControl : ToolBar
    {
    }

    // A button raising ItemClick; in TableView.RowCellMenuCustomizations the grid shows it as a MenuItem.
    public class BarButtonItem : Button
    {
        public event EventHandler<ItemClickEventArgs> ItemClick;

        internal void RaiseItemClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs());
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseItemClick();
        }
    }
}
