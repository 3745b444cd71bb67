// Stand-in for the DevExpress WPF controls: what a grid's CustomColumnDisplayTextCommand receives.
namespace DevExpress.Mvvm.Xpf
{
    public class ColumnDisplayTextArgs
    {
        public ColumnDisplayTextArgs(string fieldName, object item, object value, string displayText)
        {
            FieldName = fieldName;
            Item = item;
            Value = value;
            DisplayText = displayText;
        }

        public string FieldName { get; }

        /// <summary>
        /// The row's data item.
        /// </summary>
        public object Item { get; }

        public object Value { get; }

        /// <summary>
        /// The text the cell shows; set it to show another.
        /// </summary>
        public string DisplayText { get; set; }
    }
}
