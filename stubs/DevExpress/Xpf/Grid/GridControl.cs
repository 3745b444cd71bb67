// Stand-in for the DevExpress WPF controls: a DataGrid with the grid members the views use.
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using DevExpress.Mvvm.Xpf;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// ItemsSource, SelectedItem, CurrentItem and Columns are DataGrid's. Unlike DataGrid it does
    /// not generate columns, add a new-item row or delete rows on the Delete key by default.
    /// </summary>
    public class GridControl : DataGrid
    {
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
            "SelectedItems", typeof(IList), typeof(GridControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemsChanged));

        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(
            "View", typeof(TableView), typeof(GridControl),
            new PropertyMetadata(null, OnViewChanged));

        public static readonly DependencyProperty CustomColumnDisplayTextCommandProperty = DependencyProperty.Register(
            "CustomColumnDisplayTextCommand", typeof(ICommand), typeof(GridControl),
            new PropertyMetadata(null, OnCustomColumnDisplayTextCommandChanged));

        private readonly List<MenuItem> appendedMenuItems = new List<MenuItem>();
        private ContextMenu appendedMenu;
        private ContextMenu ownMenu;

        public GridControl()
        {
            AutoGenerateColumns = false;
            CanUserAddRows = false;
            CanUserDeleteRows = false;
            Columns.CollectionChanged += OnColumnsChanged;
        }

        /// <summary>
        /// Raised each time a cell's text is made, before CustomColumnDisplayTextCommand runs.
        /// </summary>
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;

        internal event EventHandler DisplayTextInvalidated;

        /// <summary>
        /// A list (such as an ObservableCollection of the rows' type) whose content is replaced
        /// with the selected rows on each selection change.
        /// </summary>
        public new IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public TableView View
        {
            get { return (TableView)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        /// <summary>
        /// Executed with a ColumnDisplayTextArgs each time a cell's text is made; the args'
        /// DisplayText is shown.
        /// </summary>
        public ICommand CustomColumnDisplayTextCommand
        {
            get { return (ICommand)GetValue(CustomColumnDisplayTextCommandProperty); }
            set { SetValue(CustomColumnDisplayTextCommandProperty, value); }
        }

        internal string GetDisplayText(GridColumn column, object row)
        {
            if (!IsDataRow(row))
            {
                return string.Empty;
            }
            object value = column.GetFieldValue(row);
            string text = Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
            var handler = CustomColumnDisplayText;
            if (handler != null)
            {
                var args = new CustomColumnDisplayTextEventArgs(column, row, value, text);
                handler(this, args);
                text = args.DisplayText;
            }
            var command = CustomColumnDisplayTextCommand;
            if (command != null)
            {
                var args = new ColumnDisplayTextArgs(column.FieldName, row, value, text);
                if (command.CanExecute(args))
                {
                    command.Execute(args);
                }
                text = args.DisplayText;
            }
            return text ?? string.Empty;
        }

        internal static bool IsDataRow(object row)
        {
            return row != null && row != CollectionView.NewItemPlaceholder && row != BindingOperations.DisconnectedSource;
        }

        internal void EnsureContextMenu()
        {
            var view = View;
            if (ContextMenu == null && view != null && view.RowCellMenuCustomizations.Count > 0)
            {
                // The context menu only opens on an element that has one.
                ownMenu = new ContextMenu();
                ContextMenu = ownMenu;
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            EnsureContextMenu();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            CopySelectionToSelectedItems();
            base.OnSelectionChanged(e);
        }

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            var column = e.Column as GridColumn;
            var view = View;
            if (view != null)
            {
                var args = new ShowingEditorEventArgs(column, e.Row != null ? e.Row.Item : null);
                view.RaiseShowingEditor(args);
                if (args.Cancel)
                {
                    e.Cancel = true;
                }
            }
            // A column with only a CellTemplate edits within that template: swapping it for a new
            // copy of itself would lose the click that started the edit.
            if (column != null && column.HasCellTemplate && !column.HasCellEditingTemplate)
            {
                e.Cancel = true;
            }
            base.OnBeginningEdit(e);
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            if (appendedMenu != null)
            {
                foreach (var menuItem in appendedMenuItems)
                {
                    appendedMenu.Items.Remove(menuItem);
                }
            }
            appendedMenuItems.Clear();
            appendedMenu = null;

            var menu = ContextMenu;
            var view = View;
            var source = e.OriginalSource as DependencyObject;
            var row = FindAncestor<DataGridRow>(source);
            if (menu != null && view != null && row != null && IsDataRow(row.Item) && view.RowCellMenuCustomizations.Count > 0)
            {
                var cell = FindAncestor<DataGridCell>(source);
                var info = new GridCellMenuInfo(view, new RowData(row.Item), cell != null ? cell.Column as GridColumn : null);
                foreach (var barItem in view.RowCellMenuCustomizations)
                {
                    barItem.DataContext = info;
                    var menuItem = CreateMenuItem(barItem, info);
                    menu.Items.Add(menuItem);
                    appendedMenuItems.Add(menuItem);
                }
                appendedMenu = menu;
            }
            if (menu != null && menu == ownMenu && menu.Items.Count == 0)
            {
                // Nothing to show off the rows.
                e.Handled = true;
            }
            base.OnContextMenuOpening(e);
        }

        private static MenuItem CreateMenuItem(BarButtonItem barItem, GridCellMenuInfo info)
        {
            var menuItem = new MenuItem { DataContext = info };
            menuItem.SetBinding(HeaderedItemsControl.HeaderProperty, new Binding(nameof(BarButtonItem.Content)) { Source = barItem });
            menuItem.SetBinding(MenuItem.CommandProperty, new Binding(nameof(BarButtonItem.Command)) { Source = barItem });
            menuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding(nameof(BarButtonItem.CommandParameter)) { Source = barItem });
            menuItem.Click += (sender, e) => barItem.RaiseItemClick();
            return menuItem;
        }

        private T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && element != this)
            {
                if (element is T found)
                {
                    return found;
                }
                element = element is Visual || element is Visual3D
                    ? VisualTreeHelper.GetParent(element)
                    : LogicalTreeHelper.GetParent(element);
            }
            return null;
        }

        private void CopySelectionToSelectedItems()
        {
            var target = SelectedItems;
            if (target == null || target.IsReadOnly || target.IsFixedSize)
            {
                return;
            }
            target.Clear();
            foreach (var item in base.SelectedItems)
            {
                if (IsDataRow(item))
                {
                    target.Add(item);
                }
            }
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var column in e.OldItems.OfType<GridColumn>())
                {
                    if (column.Owner == this)
                    {
                        column.Owner = null;
                    }
                }
            }
            if (e.NewItems != null)
            {
                foreach (var column in e.NewItems.OfType<GridColumn>())
                {
                    column.Owner = this;
                }
            }
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridControl)d).CopySelectionToSelectedItems();
        }

        private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridControl)d;
            if (e.OldValue is TableView oldView)
            {
                oldView.Grid = null;
                BindingOperations.ClearBinding(oldView, DataContextProperty);
            }
            if (e.NewValue is TableView newView)
            {
                newView.Grid = grid;
                newView.SetBinding(DataContextProperty, new Binding(nameof(DataContext)) { Source = grid });
            }
            if (grid.IsInitialized)
            {
                grid.EnsureContextMenu();
            }
        }

        private static void OnCustomColumnDisplayTextCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridControl)d).DisplayTextInvalidated?.Invoke(d, EventArgs.Empty);
        }
    }
}
