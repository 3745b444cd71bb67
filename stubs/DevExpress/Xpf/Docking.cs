// Stand-in for the DevExpress WPF controls: a dock layout of captioned panels side by side.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking
{
    public class DockLayoutManager : ContentControl
    {
        public DockController DockController { get; } = new DockController();
    }

    // Hides and shows a panel through its Visibility; its LayoutGroup gives a collapsed panel no room.
    public class DockController
    {
        public void Hide(LayoutPanel panel, System.Windows.Controls.Dock dock)
        {
            panel.Visibility = Visibility.Collapsed;
        }

        public void Restore(LayoutPanel panel)
        {
            panel.Visibility = Visibility.Visible;
        }

        public void Activate(LayoutPanel panel)
        {
            panel.Visibility = Visibility.Visible;
            panel.Focus();
        }

        public void Dock(LayoutPanel panel)
        {
            panel.Visibility = Visibility.Visible;
        }
    }

    // Children in a row (the views use Orientation="Horizontal" only); a LayoutPanel takes its
    // ItemWidth, others a star share.
    public class LayoutGroup : System.Windows.Controls.Grid
    {
        public Orientation Orientation { get; set; }

        protected override Size MeasureOverride(Size constraint)
        {
            ColumnDefinitions.Clear();
            foreach (UIElement child in Children)
            {
                SetColumn(child, ColumnDefinitions.Count);
                ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = child.Visibility == Visibility.Collapsed ? new GridLength(0)
                        : child is LayoutPanel panel ? panel.ItemWidth : new GridLength(1, GridUnitType.Star)
                });
            }
            return base.MeasureOverride(constraint);
        }
    }

    // Its content under Caption (the GroupBox header); the stand-in shows no close button.
    public class LayoutPanel : GroupBox
    {
        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register("ItemWidth", typeof(GridLength), typeof(LayoutPanel),
            new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star), FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public LayoutPanel()
        {
            Focusable = true;
        }

        public object Caption { get => Header; set => Header = value; }

        public bool ShowCloseButton { get; set; }

        public GridLength ItemWidth
        {
            get => (GridLength)GetValue(ItemWidthProperty);
            set => SetValue(ItemWidthProperty, value);
        }
    }
}
