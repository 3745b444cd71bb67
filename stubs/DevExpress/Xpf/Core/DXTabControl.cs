// Stand-in for the DevExpress WPF controls: a TabControl whose selection change can be cancelled.
using System.ComponentModel;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public delegate void TabControlSelectionChangingEventHandler(object sender, TabControlSelectionChangingEventArgs e);

    public class TabControlSelectionChangingEventArgs : CancelEventArgs
    {
        public TabControlSelectionChangingEventArgs(int oldSelectedIndex, int newSelectedIndex)
        {
            OldSelectedIndex = oldSelectedIndex;
            NewSelectedIndex = newSelectedIndex;
        }

        public int OldSelectedIndex { get; }

        public int NewSelectedIndex { get; }
    }

    /// <summary>
    /// Raises SelectionChanging before the new tab is shown and SelectionChanged is raised. When a
    /// handler sets Cancel, the old selection is put back and neither change is reported.
    /// </summary>
    public class DXTabControl : TabControl
    {
        private bool restoring;

        public event TabControlSelectionChangingEventHandler SelectionChanging;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (restoring)
            {
                return;
            }
            object oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            int oldIndex = oldItem != null ? Items.IndexOf(oldItem) : -1;
            var args = new TabControlSelectionChangingEventArgs(oldIndex, SelectedIndex);
            SelectionChanging?.Invoke(this, args);
            // A removed tab (no longer in Items) cannot be put back.
            if (args.Cancel && (oldItem == null || oldIndex >= 0))
            {
                restoring = true;
                try
                {
                    if (oldIndex >= 0)
                    {
                        SelectedItem = oldItem;
                    }
                    else
                    {
                        SelectedIndex = -1;
                    }
                }
                finally
                {
                    restoring = false;
                }
                return;
            }
            base.OnSelectionChanged(e);
        }
    }
}
