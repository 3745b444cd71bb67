// Stand-in for the DevExpress WPF controls: a DataGrid with the grid members the views use.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Mvvm.Xpf;
using DevExpress.Xpf.Bars;

namespace DevExpress.Mvvm.Xpf
{
    public class ColumnDisplayTextArgs
    {
        public ColumnDisplayTextArgs(string fieldName, object item, string displayText)
        {
            FieldName = fieldName;
            Item = item;
            DisplayText = displayText;
        }

        public string FieldName { get; }

        public object Item { get; }

        public string DisplayText { get; set; }
    }
}

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// In this stub, these arguments carry only Column. In DevExpress the event also gives the
    /// value and a settable DisplayText, so here handlers can't change the cell text;
    /// GetDisplayText takes it only from CustomColumnDisplayTextCommand.
    /// </summary>
    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public GridColumn Column { get; init; }
    }

    public class ShowingEditorEventArgs : CancelEventArgs
    {
        public GridColumn Column { get; init; }

        public object Row { get; init; }
    }

    public class RowData
    {
        public RowData(object row)
        {
            Row = row;
        }

        public object Row { get; }
    }

    // The DataContext of RowCellMenuCustomizations when the context menu opens on a row.
    public class GridCellMenuInfo
    {
        public TableView View { get; set; }

        public RowData Row { get; set; }
    }

    // Set as GridControl.View; not shown itself; its DataContext follows the grid's.
    public class TableView : FrameworkElement
    {
        public event EventHandler<ShowingEditorEventArgs> ShowingEditor;

        public Collection<BarButtonItem> RowCellMenuCustomizations { get; } = new Collection<BarButtonItem>();

        internal void RaiseShowingEditor(ShowingEditorEventArgs e)
        {
            ShowingEditor?.Invoke(this, e);
        }
    }

    // Shows the field's display text and edits it in a TextBox, unless CellTemplate is given.
    public class GridColumn : DataGridTemplateColumn
    {
        public string FieldName { get; set; }

        internal GridControl Owner { get; set; }

        // Hands the display text of the element's row to apply, again when the row or any of its properties change.
        internal void Track(FrameworkElement element, Action<string> apply)
        {
            INotifyPropertyChanged row = null;
            void Refresh() => apply(Owner?.GetDisplayText(this, element.DataContext));
            EventHandler<PropertyChangedEventArgs> changed = (sender, e) =>
            {
                if (element.Dispatcher.CheckAccess())
                {
                    Refresh();
                }
                else
                {
                    element.Dispatcher.BeginInvoke(new Action(Refresh));
                }
            };
            void Listen()
            {
                if (row != null)
                {
                    PropertyChangedEventManager.RemoveHandler(row, changed, "");
                }
                row = element.DataContext as INotifyPropertyChanged;
                if (row != null)
                {
                    PropertyChangedEventManager.AddHandler(row, changed, "");
                }
                Refresh();
            }
            element.DataContextChanged += (sender, e) => Listen();
            element.Loaded += (sender, e) => Refresh();
            Listen();
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (CellTemplate != null)
            {
                return base.GenerateElement(cell, dataItem);
            }
            var text = new TextBlock { Margin = new Thickness(2, 0, 2, 0) };
            Track(text, value => text.Text = value);
            return text;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (CellTemplate != null || CellEditingTemplate != null)
            {
                return base.GenerateEditingElement(cell, dataItem);
            }
            var box = new TextBox { BorderThickness = new Thickness(0), Padding = new Thickness(0) };
            box.SetBinding(TextBox.TextProperty, new Binding(FieldName) { ValidatesOnExceptions = true });
            return box;
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            if (editingElement is not TextBox box)
            {
                return base.PrepareCellForEdit(editingElement, editingEventArgs);
            }
            box.Focus();
            // Typing on a cell starts the edit with what was typed.
            if (editingEventArgs is TextCompositionEventArgs typed)
            {
                box.Text = typed.Text;
                box.CaretIndex = box.Text.Length;
            }
            else
            {
                box.SelectAll();
            }
            return null;
        }

        protected override bool CommitCellEdit(FrameworkElement editingElement)
        {
            if (editingElement is TextBox box)
            {
                box.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                if (Validation.GetHasError(box))
                {
                    return false;
                }
            }
            return base.CommitCellEdit(editingElement);
        }

        protected override void CancelCellEdit(FrameworkElement editingElement, object uneditedValue)
        {
            (editingElement as TextBox)?.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            base.CancelCellEdit(editingElement, uneditedValue);
        }
    }

    // DataGrid without generated columns, new-item row or row deletion by key.
    public class GridControl : DataGrid
    {
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IList), typeof(GridControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((GridControl)d).CopySelection()));

        public static readonly DependencyProperty CustomColumnDisplayTextCommandProperty = DependencyProperty.Register("CustomColumnDisplayTextCommand", typeof(ICommand), typeof(GridControl));

        private readonly List<MenuItem> menuItems = new List<MenuItem>();
        private TableView view;

        public GridControl()
        {
            AutoGenerateColumns = false;
            CanUserAddRows = false;
            CanUserDeleteRows = false;
            // The context menu opens only on an element that has one; a menu set in XAML replaces this.
            ContextMenu = new ContextMenu();
            Columns.CollectionChanged += (sender, e) =>
            {
                foreach (var column in Columns.OfType<GridColumn>())
                {
                    column.Owner = this;
                }
            };
        }

        public event EventHandler<CustomColumnDisplayTextEventArgs> CustomColumnDisplayText;

        // Filled with the selected rows before each SelectionChanged.
        public new IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public ICommand CustomColumnDisplayTextCommand
        {
            get => (ICommand)GetValue(CustomColumnDisplayTextCommandProperty);
            set => SetValue(CustomColumnDisplayTextCommandProperty, value);
        }

        public TableView View
        {
            get => view;
            set
            {
                view = value;
                view?.SetBinding(DataContextProperty, new Binding(nameof(DataContext)) { Source = this });
            }
        }

        // The cell text: the field's value, after CustomColumnDisplayText, as CustomColumnDisplayTextCommand leaves it.
        internal string GetDisplayText(GridColumn column, object row)
        {
            if (row == null || row == BindingOperations.DisconnectedSource || row == CollectionView.NewItemPlaceholder)
            {
                return "";
            }
            var value = TypeDescriptor.GetProperties(row).Find(column.FieldName, false)?.GetValue(row);
            CustomColumnDisplayText?.Invoke(this, new CustomColumnDisplayTextEventArgs { Column = column });
            var args = new ColumnDisplayTextArgs(column.FieldName, row, Convert.ToString(value));
            var command = CustomColumnDisplayTextCommand;
            if (command != null && command.CanExecute(args))
            {
                command.Execute(args);
            }
            return args.DisplayText ?? "";
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            CopySelection();
            base.OnSelectionChanged(e);
        }

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            var column = e.Column as GridColumn;
            var args = new ShowingEditorEventArgs { Column = column, Row = e.Row.Item };
            view?.RaiseShowingEditor(args);
            // A column with only a CellTemplate edits within it: a new copy would lose the click.
            e.Cancel |= args.Cancel || column?.CellTemplate != null && column.CellEditingTemplate == null;
            base.OnBeginningEdit(e);
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            var menu = ContextMenu;
            foreach (var item in menuItems)
            {
                menu.Items.Remove(item);
            }
            menuItems.Clear();
            DataGridRow row = null;
            for (var d = e.OriginalSource as DependencyObject; d != null && row == null; d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d))
            {
                row = d as DataGridRow;
            }
            if (view != null && row != null)
            {
                var info = new GridCellMenuInfo { View = view, Row = new RowData(row.Item) };
                foreach (var bar in view.RowCellMenuCustomizations)
                {
                    bar.DataContext = info;
                    // Only Content, Command, CommandParameter and ItemClick of each BarButtonItem
                    // reach the menu. Other bar item settings, such as a glyph, which DevExpress
                    // shows, are dropped in this stub.
                    var item = new MenuItem { Header = bar.Content };
                    item.SetBinding(MenuItem.CommandProperty, new Binding(nameof(bar.Command)) { Source = bar });
                    item.SetBinding(MenuItem.CommandParameterProperty, new Binding(nameof(bar.CommandParameter)) { Source = bar });
                    item.Click += (sender, args) => bar.RaiseItemClick();
                    menu.Items.Add(item);
                    menuItems.Add(item);
                }
            }
            // Nothing to show off the rows.
            e.Handled = menu.Items.Count == 0;
            base.OnContextMenuOpening(e);
        }

        private void CopySelection()
        {
            var target = SelectedItems;
            if (target != null)
            {
                target.Clear();
                foreach (var item in base.SelectedItems)
                {
                    target.Add(item);
                }
            }
        }
    }
}
