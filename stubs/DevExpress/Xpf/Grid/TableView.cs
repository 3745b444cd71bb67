// Stand-in for the DevExpress WPF controls: the settings and events a GridControl takes from its View.
using System.Collections.ObjectModel;
using System.Windows;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// Not shown itself: set it as GridControl.View. Its DataContext follows the grid's.
    /// </summary>
    public class TableView : FrameworkElement
    {
        public TableView()
        {
            RowCellMenuCustomizations = new ObservableCollection<BarButtonItem>();
            RowCellMenuCustomizations.CollectionChanged += (sender, e) => Grid?.EnsureContextMenu();
        }

        /// <summary>
        /// Raised from the grid's BeginningEdit; Cancel cancels the edit.
        /// </summary>
        public event ShowingEditorEventHandler ShowingEditor;

        /// <summary>
        /// Appended to the grid's context menu when it opens on a row, with a GridCellMenuInfo as
        /// their DataContext.
        /// </summary>
        public ObservableCollection<BarButtonItem> RowCellMenuCustomizations { get; }

        internal GridControl Grid { get; set; }

        internal void RaiseShowingEditor(ShowingEditorEventArgs e)
        {
            ShowingEditor?.Invoke(this, e);
        }
    }
}
