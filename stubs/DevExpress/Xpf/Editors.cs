// Stand-in for the DevExpress WPF controls: text, list and popup editors.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using DevExpress.Xpf.Grid;

namespace DevExpress.Xpf.Editors
{
    // TextBox refuses file drops and marks them handled; here they reach the DragEnter/Drop handlers.
    public class TextEdit : TextBox
    {
        private static bool Files(DragEventArgs e) => e.Data.GetDataPresent(DataFormats.FileDrop);

        protected override void OnDragEnter(DragEventArgs e)
        {
            if (Files(e))
            {
                e.Effects = DragDropEffects.Copy & e.AllowedEffects;
                return;
            }
            base.OnDragEnter(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            if (Files(e))
            {
                e.Effects = DragDropEffects.Copy & e.AllowedEffects;
                return;
            }
            base.OnDragOver(e);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            if (!Files(e))
            {
                base.OnDragLeave(e);
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            if (!Files(e))
            {
                base.OnDrop(e);
            }
        }
    }

    public class OpenPopupEventArgs : CancelEventArgs
    {
    }

    public class ClosingPopupEventArgs : EventArgs
    {
    }

    public class ClosePopupEventArgs : EventArgs
    {
    }

    // Text and a button opening a Popup with PopupContent; in a GridColumn's cell it shows the cell's display text.
    public class PopupBaseEdit : ContentControl
    {
        private readonly TextBlock text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 2, 0) };
        private readonly Border popupBorder = new Border { Background = SystemColors.WindowBrush, BorderBrush = SystemColors.WindowFrameBrush, BorderThickness = new Thickness(1) };

        public PopupBaseEdit()
        {
            var button = new Button { Content = "...", Focusable = false };
            var popup = new Popup { Child = popupBorder, PlacementTarget = this, StaysOpen = false };
            DockPanel.SetDock(button, Dock.Right);
            Content = new DockPanel { Children = { button, popup, text } };
            button.Click += (sender, e) =>
            {
                // As the grid's in-cell editors do, opening one makes its row the selected row.
                for (DependencyObject d = this; d != null; d = VisualTreeHelper.GetParent(d))
                {
                    if (d is DataGrid grid)
                    {
                        grid.SelectedItem = DataContext;
                        break;
                    }
                }
                var args = new OpenPopupEventArgs();
                PopupOpening?.Invoke(this, args);
                if (!args.Cancel)
                {
                    popupBorder.MinWidth = ActualWidth;
                    popup.IsOpen = true;
                    // A click on the button closes the popup (a click outside it): it must not reopen it.
                    button.IsHitTestVisible = false;
                }
            };
            popup.Closed += (sender, e) =>
            {
                button.IsHitTestVisible = true;
                // In this stub, PopupClosing is raised only after the Popup has closed, right
                // before PopupClosed, with arguments that carry nothing. In DevExpress it comes
                // while the popup is still closing.
                PopupClosing?.Invoke(this, new ClosingPopupEventArgs());
                PopupClosed?.Invoke(this, new ClosePopupEventArgs());
            };
            Loaded += OnLoaded;
        }

        public event EventHandler<OpenPopupEventArgs> PopupOpening;

        public event EventHandler<ClosingPopupEventArgs> PopupClosing;

        public event EventHandler<ClosePopupEventArgs> PopupClosed;

        /// <summary>
        /// In this stub, Text is only shown in a TextBlock and can't be typed into, unlike
        /// DevExpress popup editors, whose text box takes input.
        /// </summary>
        public string Text { get => text.Text; set => text.Text = value; }

        public object PopupContent { get => popupBorder.Child; set => popupBorder.Child = (UIElement)value; }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            DependencyObject cell = this;
            while (cell != null && cell is not DataGridCell)
            {
                cell = VisualTreeHelper.GetParent(cell);
            }
            if (string.IsNullOrEmpty(Text) && (cell as DataGridCell)?.Column is GridColumn column)
            {
                column.Track(this, value => Text = value);
            }
        }
    }
}
