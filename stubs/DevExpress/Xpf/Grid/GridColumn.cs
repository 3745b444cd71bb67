// Stand-in for the DevExpress WPF controls: a grid column that shows and edits one field of the row.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// Without a CellTemplate the cell shows the field's display text (see
    /// GridControl.CustomColumnDisplayText) in a TextBlock, refreshed when the row raises
    /// PropertyChanged; without a CellEditingTemplate it edits the field in a TextBox. A given
    /// CellTemplate is used for both.
    /// </summary>
    public class GridColumn : DataGridTemplateColumn
    {
        /// <summary>
        /// The name of the row's property the column shows.
        /// </summary>
        public string FieldName { get; set; }

        internal GridControl Owner { get; set; }

        internal bool HasCellTemplate
        {
            get { return CellTemplate != null || CellTemplateSelector != null; }
        }

        internal bool HasCellEditingTemplate
        {
            get { return CellEditingTemplate != null || CellEditingTemplateSelector != null; }
        }

        internal object GetFieldValue(object row)
        {
            if (row == null || string.IsNullOrEmpty(FieldName))
            {
                return null;
            }
            var property = TypeDescriptor.GetProperties(row).Find(FieldName, false);
            return property != null ? property.GetValue(row) : null;
        }

        internal string GetDisplayText(object row)
        {
            if (Owner != null)
            {
                return Owner.GetDisplayText(this, row);
            }
            return GridControl.IsDataRow(row) ? Convert.ToString(GetFieldValue(row)) : string.Empty;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (HasCellTemplate)
            {
                return base.GenerateElement(cell, dataItem);
            }
            var text = new TextBlock { Margin = new Thickness(2, 0, 2, 0) };
            CellTextTracker.Attach(text, this, value => text.Text = value);
            return text;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (HasCellTemplate || HasCellEditingTemplate)
            {
                return base.GenerateEditingElement(cell, dataItem);
            }
            if (string.IsNullOrEmpty(FieldName))
            {
                return GenerateElement(cell, dataItem);
            }
            var box = new CellTextBox
            {
                BorderThickness = new Thickness(0),
                Padding = new Thickness(0),
            };
            box.SetBinding(TextBox.TextProperty, new Binding(FieldName)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                ValidatesOnExceptions = true,
            });
            return box;
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            if (editingElement is CellTextBox box)
            {
                string uneditedText = box.Text;
                box.Focus();
                if (editingEventArgs is TextCompositionEventArgs textArgs)
                {
                    // Typing on a cell starts the edit with what was typed.
                    box.Text = textArgs.Text;
                    box.Select(box.Text.Length, 0);
                }
                else
                {
                    box.SelectAll();
                }
                return uneditedText;
            }
            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }

        protected override bool CommitCellEdit(FrameworkElement editingElement)
        {
            if (editingElement is CellTextBox box)
            {
                var expression = box.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                {
                    expression.UpdateSource();
                }
                if (Validation.GetHasError(box))
                {
                    return false;
                }
            }
            return base.CommitCellEdit(editingElement);
        }

        protected override void CancelCellEdit(FrameworkElement editingElement, object uneditedValue)
        {
            if (editingElement is CellTextBox box)
            {
                var expression = box.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                {
                    expression.UpdateTarget();
                }
            }
            base.CancelCellEdit(editingElement, uneditedValue);
        }

        private sealed class CellTextBox : TextBox
        {
        }
    }
}
