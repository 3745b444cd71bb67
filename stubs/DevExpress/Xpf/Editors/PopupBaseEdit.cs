// Stand-in for the DevExpress WPF controls: a text with a button that opens a popup.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using DevExpress.Xpf.Grid;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// Shows Text and a button; the button opens a Popup (closed again by a click outside it, by
    /// the button or by ClosePopup) that shows PopupContent. IsPopupOpen tells and sets whether it
    /// is open. PopupOpening is raised before it opens (Cancel keeps it closed), PopupClosing
    /// before it closes and PopupClosed after. In a GridColumn's CellTemplate, with no Text set,
    /// it shows the cell's display text.
    /// </summary>
    public class PopupBaseEdit : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(PopupBaseEdit), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register(
            "PopupContent", typeof(object), typeof(PopupBaseEdit), new PropertyMetadata(null, OnPopupContentChanged));

        public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register(
            "IsPopupOpen", typeof(bool), typeof(PopupBaseEdit),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsPopupOpenChanged));

        private static readonly ControlTemplate DefaultTemplate = CreateDefaultTemplate();

        private Popup popup;
        private ButtonBase popupButton;
        private bool ignoreIsPopupOpenChange;
        private bool cellChecked;

        public PopupBaseEdit()
        {
            Template = DefaultTemplate;
            Loaded += OnLoaded;
        }

        public event OpenPopupEventHandler PopupOpening;

        public event ClosingPopupEventHandler PopupClosing;

        public event ClosePopupEventHandler PopupClosed;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// What the popup shows; an element becomes a logical child of this editor, so it takes
        /// the editor's DataContext.
        /// </summary>
        public object PopupContent
        {
            get { return GetValue(PopupContentProperty); }
            set { SetValue(PopupContentProperty, value); }
        }

        public bool IsPopupOpen
        {
            get { return (bool)GetValue(IsPopupOpenProperty); }
            set { SetValue(IsPopupOpenProperty, value); }
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                var content = PopupContent as DependencyObject;
                return content != null ? new object[] { content }.GetEnumerator() : Array.Empty<object>().GetEnumerator();
            }
        }

        public void ShowPopup()
        {
            SetCurrentValue(IsPopupOpenProperty, true);
        }

        public void ClosePopup()
        {
            SetCurrentValue(IsPopupOpenProperty, false);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (popup != null)
            {
                popup.Closed -= OnPopupClosed;
            }
            if (popupButton != null)
            {
                popupButton.Click -= OnPopupButtonClick;
            }
            popup = GetTemplateChild("PART_Popup") as Popup;
            popupButton = GetTemplateChild("PART_PopupButton") as ButtonBase;
            if (popup != null)
            {
                popup.PlacementTarget = this;
                popup.Closed += OnPopupClosed;
                popup.IsOpen = IsPopupOpen;
            }
            if (popupButton != null)
            {
                popupButton.Click += OnPopupButtonClick;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (cellChecked)
            {
                return;
            }
            cellChecked = true;
            if (DependencyPropertyHelper.GetValueSource(this, TextProperty).BaseValueSource == BaseValueSource.Default)
            {
                CellTextTracker.TryAttachToCell(this, text => SetCurrentValue(TextProperty, text));
            }
        }

        private void OnPopupButtonClick(object sender, RoutedEventArgs e)
        {
            if (IsPopupOpen)
            {
                ClosePopup();
            }
            else
            {
                ShowPopup();
            }
        }

        private void OnPopupClosed(object sender, EventArgs e)
        {
            // Closed by the popup itself (a click outside it).
            if (IsPopupOpen)
            {
                ClosePopup();
            }
        }

        private void OnIsPopupOpenChanged(bool open)
        {
            if (ignoreIsPopupOpenChange)
            {
                return;
            }
            if (open)
            {
                var args = new OpenPopupEventArgs();
                PopupOpening?.Invoke(this, args);
                if (args.Cancel)
                {
                    ignoreIsPopupOpenChange = true;
                    try
                    {
                        SetCurrentValue(IsPopupOpenProperty, false);
                    }
                    finally
                    {
                        ignoreIsPopupOpenChange = false;
                    }
                    return;
                }
                ApplyTemplate();
                if (popup != null)
                {
                    popup.IsOpen = true;
                }
                if (popupButton != null)
                {
                    // A click on the button while open first closes the popup (a click outside
                    // it); it must not open it again.
                    popupButton.IsHitTestVisible = false;
                }
            }
            else
            {
                PopupClosing?.Invoke(this, new ClosingPopupEventArgs());
                if (popup != null)
                {
                    popup.IsOpen = false;
                }
                if (popupButton != null)
                {
                    popupButton.IsHitTestVisible = true;
                }
                PopupClosed?.Invoke(this, new ClosePopupEventArgs());
            }
        }

        private static void OnIsPopupOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PopupBaseEdit)d).OnIsPopupOpenChanged((bool)e.NewValue);
        }

        private static void OnPopupContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (PopupBaseEdit)d;
            if (e.OldValue is DependencyObject oldContent)
            {
                edit.RemoveLogicalChild(oldContent);
            }
            if (e.NewValue is DependencyObject newContent)
            {
                edit.AddLogicalChild(newContent);
            }
        }

        private static Binding FromTemplatedParent(string path)
        {
            return new Binding(path) { RelativeSource = RelativeSource.TemplatedParent };
        }

        private static ControlTemplate CreateDefaultTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetBinding(Border.BackgroundProperty, FromTemplatedParent(nameof(Background)));
            border.SetBinding(Border.BorderBrushProperty, FromTemplatedParent(nameof(BorderBrush)));
            border.SetBinding(Border.BorderThicknessProperty, FromTemplatedParent(nameof(BorderThickness)));
            border.SetBinding(Border.PaddingProperty, FromTemplatedParent(nameof(Padding)));

            var dock = new FrameworkElementFactory(typeof(DockPanel));

            var button = new FrameworkElementFactory(typeof(Button), "PART_PopupButton");
            button.SetValue(DockPanel.DockProperty, Dock.Right);
            button.SetValue(ContentControl.ContentProperty, "...");
            button.SetValue(FocusableProperty, false);
            dock.AppendChild(button);

            var popupFactory = new FrameworkElementFactory(typeof(Popup), "PART_Popup");
            popupFactory.SetValue(DockPanel.DockProperty, Dock.Right);
            popupFactory.SetValue(Popup.StaysOpenProperty, false);
            popupFactory.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
            var popupBorder = new FrameworkElementFactory(typeof(Border));
            popupBorder.SetValue(Border.BackgroundProperty, SystemColors.WindowBrush);
            popupBorder.SetValue(Border.BorderBrushProperty, SystemColors.WindowFrameBrush);
            popupBorder.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            popupBorder.SetBinding(MinWidthProperty, FromTemplatedParent(nameof(ActualWidth)));
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetBinding(ContentPresenter.ContentProperty, FromTemplatedParent(nameof(PopupContent)));
            popupBorder.AppendChild(presenter);
            popupFactory.AppendChild(popupBorder);
            dock.AppendChild(popupFactory);

            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, FromTemplatedParent(nameof(Text)));
            text.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            text.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            text.SetValue(MarginProperty, new Thickness(2, 0, 2, 0));
            dock.AppendChild(text);

            border.AppendChild(dock);
            var template = new ControlTemplate(typeof(PopupBaseEdit)) { VisualTree = border };
            template.Seal();
            return template;
        }
    }
}
