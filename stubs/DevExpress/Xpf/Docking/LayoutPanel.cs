// Stand-in for the DevExpress WPF controls: a dock panel, its content under a caption.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.Xpf.Docking
{
    /// <summary>
    /// Shows Caption above its content. In a horizontal LayoutGroup it takes ItemWidth.
    /// </summary>
    public class LayoutPanel : ContentControl
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            "Caption", typeof(object), typeof(LayoutPanel), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowCloseButtonProperty = DependencyProperty.Register(
            "ShowCloseButton", typeof(bool), typeof(LayoutPanel), new PropertyMetadata(true));

        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register(
            "ItemWidth", typeof(GridLength), typeof(LayoutPanel),
            new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star), FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        private static readonly ControlTemplate DefaultTemplate = CreateDefaultTemplate();

        public LayoutPanel()
        {
            Template = DefaultTemplate;
        }

        public object Caption
        {
            get { return GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        /// <summary>
        /// Kept as a setting: the stand-in shows no close button.
        /// </summary>
        public bool ShowCloseButton
        {
            get { return (bool)GetValue(ShowCloseButtonProperty); }
            set { SetValue(ShowCloseButtonProperty, value); }
        }

        /// <summary>
        /// The panel's width in its LayoutGroup: pixels, Auto or a share of the room left (Star,
        /// the default).
        /// </summary>
        public GridLength ItemWidth
        {
            get { return (GridLength)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        private static ControlTemplate CreateDefaultTemplate()
        {
            var dock = new FrameworkElementFactory(typeof(DockPanel));
            dock.SetBinding(Panel.BackgroundProperty, new Binding(nameof(Background)) { RelativeSource = RelativeSource.TemplatedParent });

            var caption = new FrameworkElementFactory(typeof(ContentPresenter));
            caption.SetValue(DockPanel.DockProperty, Dock.Top);
            caption.SetValue(MarginProperty, new Thickness(4, 2, 4, 2));
            caption.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Caption)) { RelativeSource = RelativeSource.TemplatedParent });
            dock.AppendChild(caption);

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Content)) { RelativeSource = RelativeSource.TemplatedParent });
            content.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding(nameof(ContentTemplate)) { RelativeSource = RelativeSource.TemplatedParent });
            content.SetBinding(ContentPresenter.ContentTemplateSelectorProperty, new Binding(nameof(ContentTemplateSelector)) { RelativeSource = RelativeSource.TemplatedParent });
            dock.AppendChild(content);

            var template = new ControlTemplate(typeof(LayoutPanel)) { VisualTree = dock };
            template.Seal();
            return template;
        }
    }
}
