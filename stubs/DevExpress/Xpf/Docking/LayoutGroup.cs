// Stand-in for the DevExpress WPF controls: lays out a dock layout's panels side by side.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking
{
    /// <summary>
    /// Lays its children in a row (Horizontal, the default) or a column (Vertical). In a row each
    /// LayoutPanel is as wide as its ItemWidth (pixels, Auto, or a Star share of the room the
    /// others leave); other children take an equal Star share. Collapsed children take no room.
    /// </summary>
    public class LayoutGroup : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(LayoutGroup),
            new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            double available = horizontal ? availableSize.Width : availableSize.Height;
            double cross = horizontal ? availableSize.Height : availableSize.Width;
            double[] lengths = Distribute(available, cross, true);

            double desiredMain = 0;
            double desiredCross = 0;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                UIElement child = InternalChildren[i];
                if (child == null || child.Visibility == Visibility.Collapsed)
                {
                    continue;
                }
                double childMain = horizontal ? child.DesiredSize.Width : child.DesiredSize.Height;
                GridLength length = GetLength(child, horizontal);
                desiredMain += length.IsAbsolute ? lengths[i] : Math.Min(childMain, lengths[i]);
                desiredCross = Math.Max(desiredCross, horizontal ? child.DesiredSize.Height : child.DesiredSize.Width);
            }
            return horizontal ? new Size(desiredMain, desiredCross) : new Size(desiredCross, desiredMain);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            double available = horizontal ? finalSize.Width : finalSize.Height;
            double cross = horizontal ? finalSize.Height : finalSize.Width;
            double[] lengths = Distribute(available, cross, false);

            double offset = 0;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                UIElement child = InternalChildren[i];
                if (child == null)
                {
                    continue;
                }
                Rect slot = horizontal
                    ? new Rect(offset, 0, lengths[i], cross)
                    : new Rect(0, offset, cross, lengths[i]);
                child.Arrange(slot);
                offset += lengths[i];
            }
            return finalSize;
        }

        /// <summary>
        /// The length of each child along the orientation; with measure, measures the children.
        /// </summary>
        private double[] Distribute(double available, double cross, bool measure)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            int count = InternalChildren.Count;
            double[] lengths = new double[count];
            double used = 0;
            double stars = 0;

            for (int i = 0; i < count; i++)
            {
                UIElement child = InternalChildren[i];
                if (child == null || child.Visibility == Visibility.Collapsed)
                {
                    if (child != null && measure)
                    {
                        child.Measure(new Size(0, 0));
                    }
                    continue;
                }
                GridLength length = GetLength(child, horizontal);
                if (length.IsAbsolute)
                {
                    lengths[i] = length.Value;
                    if (measure)
                    {
                        child.Measure(MakeSize(horizontal, length.Value, cross));
                    }
                }
                else if (length.IsAuto)
                {
                    if (measure)
                    {
                        child.Measure(MakeSize(horizontal, double.PositiveInfinity, cross));
                    }
                    lengths[i] = horizontal ? child.DesiredSize.Width : child.DesiredSize.Height;
                }
                else
                {
                    stars += length.Value;
                    continue;
                }
                used += lengths[i];
            }

            double rest = Math.Max(0, available - used);
            for (int i = 0; i < count; i++)
            {
                UIElement child = InternalChildren[i];
                if (child == null || child.Visibility == Visibility.Collapsed)
                {
                    continue;
                }
                GridLength length = GetLength(child, horizontal);
                if (!length.IsStar)
                {
                    continue;
                }
                if (double.IsInfinity(available))
                {
                    if (measure)
                    {
                        child.Measure(MakeSize(horizontal, double.PositiveInfinity, cross));
                    }
                    lengths[i] = horizontal ? child.DesiredSize.Width : child.DesiredSize.Height;
                }
                else
                {
                    lengths[i] = stars > 0 ? rest * length.Value / stars : 0;
                    if (measure)
                    {
                        child.Measure(MakeSize(horizontal, lengths[i], cross));
                    }
                }
            }
            return lengths;
        }

        private static GridLength GetLength(UIElement child, bool horizontal)
        {
            if (horizontal && child is LayoutPanel panel)
            {
                return panel.ItemWidth;
            }
            return new GridLength(1, GridUnitType.Star);
        }

        private static Size MakeSize(bool horizontal, double main, double cross)
        {
            return horizontal ? new Size(main, cross) : new Size(cross, main);
        }
    }
}
