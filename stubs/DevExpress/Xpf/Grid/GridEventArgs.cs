// Stand-in for the DevExpress WPF controls: the event arguments of GridControl and TableView.
using System.ComponentModel;

namespace DevExpress.Xpf.Grid
{
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    /// <summary>
    /// Raised by GridControl.CustomColumnDisplayText each time a cell's text is made.
    /// </summary>
    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(GridColumn column, object row, object value, string displayText)
        {
            Column = column;
            Row = row;
            Value = value;
            DisplayText = displayText;
        }

        public GridColumn Column { get; }

        public string FieldName
        {
            get { return Column?.FieldName; }
        }

        /// <summary>
        /// The row's data item.
        /// </summary>
        public object Row { get; }

        public object Value { get; }

        /// <summary>
        /// The text the cell shows; set it to show another.
        /// </summary>
        public string DisplayText { get; set; }
    }

    public delegate void ShowingEditorEventHandler(object sender, ShowingEditorEventArgs e);

    /// <summary>
    /// Raised by TableView.ShowingEditor before a cell goes into edit mode; Cancel keeps it out.
    /// </summary>
    public class ShowingEditorEventArgs : CancelEventArgs
    {
        public ShowingEditorEventArgs(GridColumn column, object row)
        {
            Column = column;
            Row = row;
        }

        public GridColumn Column { get; }

        /// <summary>
        /// The row's data item.
        /// </summary>
        public object Row { get; }
    }
}
