// Stand-in for the DevExpress WPF controls: keeps an element in a grid cell showing the cell's display text.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// Hands the column's display text for the element's DataContext (the row) to a setter: again
    /// when the DataContext changes, when the row raises PropertyChanged (for any property, as a
    /// CustomColumnDisplayText handler may read others) and when the grid's
    /// CustomColumnDisplayTextCommand changes.
    /// </summary>
    internal sealed class CellTextTracker
    {
        private readonly FrameworkElement element;
        private readonly GridColumn column;
        private readonly Action<string> apply;
        private INotifyPropertyChanged listenedRow;
        private GridControl listenedGrid;

        private CellTextTracker(FrameworkElement element, GridColumn column, Action<string> apply)
        {
            this.element = element;
            this.column = column;
            this.apply = apply;
            element.DataContextChanged += OnDataContextChanged;
            element.Loaded += OnLoaded;
            element.Unloaded += OnUnloaded;
            ListenToRow(element.DataContext);
        }

        internal static void Attach(FrameworkElement element, GridColumn column, Action<string> apply)
        {
            new CellTextTracker(element, column, apply);
        }

        /// <summary>
        /// For an element already loaded inside a cell's template: attaches when the cell belongs
        /// to a GridColumn.
        /// </summary>
        internal static bool TryAttachToCell(FrameworkElement element, Action<string> apply)
        {
            DependencyObject parent = element;
            while (parent != null && !(parent is DataGridCell))
            {
                parent = parent is Visual ? VisualTreeHelper.GetParent(parent) : LogicalTreeHelper.GetParent(parent);
            }
            if (!(parent is DataGridCell cell) || !(cell.Column is GridColumn column))
            {
                return false;
            }
            var tracker = new CellTextTracker(element, column, apply);
            tracker.ListenToGrid();
            tracker.Refresh();
            return true;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ListenToGrid();
            Refresh();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (listenedGrid != null)
            {
                listenedGrid.DisplayTextInvalidated -= OnDisplayTextInvalidated;
                listenedGrid = null;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ListenToRow(e.NewValue);
            Refresh();
        }

        private void ListenToGrid()
        {
            if (listenedGrid == column.Owner)
            {
                return;
            }
            if (listenedGrid != null)
            {
                listenedGrid.DisplayTextInvalidated -= OnDisplayTextInvalidated;
            }
            listenedGrid = column.Owner;
            if (listenedGrid != null)
            {
                listenedGrid.DisplayTextInvalidated += OnDisplayTextInvalidated;
            }
        }

        private void ListenToRow(object row)
        {
            if (listenedRow != null)
            {
                PropertyChangedEventManager.RemoveHandler(listenedRow, OnRowPropertyChanged, string.Empty);
            }
            listenedRow = GridControl.IsDataRow(row) ? row as INotifyPropertyChanged : null;
            if (listenedRow != null)
            {
                PropertyChangedEventManager.AddHandler(listenedRow, OnRowPropertyChanged, string.Empty);
            }
        }

        private void OnRowPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (element.Dispatcher.CheckAccess())
            {
                Refresh();
            }
            else
            {
                element.Dispatcher.BeginInvoke(new Action(Refresh));
            }
        }

        private void OnDisplayTextInvalidated(object sender, EventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            apply(column.GetDisplayText(element.DataContext));
        }
    }
}
