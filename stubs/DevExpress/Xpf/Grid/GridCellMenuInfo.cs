// Stand-in for the DevExpress WPF controls: the DataContext of a grid row's menu customizations.
namespace DevExpress.Xpf.Grid
{
    public class RowData
    {
        public RowData(object row)
        {
            Row = row;
        }

        /// <summary>
        /// The row's data item.
        /// </summary>
        public object Row { get; }
    }

    /// <summary>
    /// Set as the DataContext of each TableView.RowCellMenuCustomizations item when the context
    /// menu opens on a row.
    /// </summary>
    public class GridCellMenuInfo
    {
        public GridCellMenuInfo(TableView view, RowData row, GridColumn column)
        {
            View = view;
            Row = row;
            Column = column;
        }

        public TableView View { get; }

        public RowData Row { get; }

        /// <summary>
        /// The column of the cell the menu opened on, or null.
        /// </summary>
        public GridColumn Column { get; }
    }
}
