// Stand-in for the DevExpress WPF controls: the startup splash, a small plain window on the UI thread.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.Core
{
    /// <summary>
    /// Shows a DXSplashScreenViewModel in a small window. ShowOnStartup(true) closes the window
    /// once another window (the application's main window) has loaded.
    /// </summary>
    public class SplashScreenManager
    {
        private static readonly List<SplashScreenManager> waitingForMainWindow = new List<SplashScreenManager>();
        private static bool windowLoadedHooked;

        private readonly DXSplashScreenViewModel viewModel;
        private readonly bool topmost;
        private SplashWindow window;

        private SplashScreenManager(DXSplashScreenViewModel viewModel, bool topmost)
        {
            this.viewModel = viewModel ?? new DXSplashScreenViewModel();
            this.topmost = topmost;
        }

        public static SplashScreenManager CreateThemed(DXSplashScreenViewModel viewModel = null, bool topmost = true)
        {
            return new SplashScreenManager(viewModel, topmost);
        }

        /// <summary>
        /// Shows the window at once. With autoClose it closes after the first other window has
        /// raised Loaded.
        /// </summary>
        public void ShowOnStartup(bool autoClose = true)
        {
            if (window == null)
            {
                window = new SplashWindow(viewModel) { Topmost = topmost };
                window.Closed += (sender, e) => window = null;
                window.Show();
                // The first window an application makes becomes its MainWindow: give that place
                // back, so that the real main window takes it.
                var app = Application.Current;
                if (app != null && app.MainWindow == window)
                {
                    app.MainWindow = null;
                }
            }
            if (autoClose)
            {
                var mainWindow = Application.Current != null ? Application.Current.MainWindow : null;
                if (mainWindow != null && mainWindow.IsLoaded)
                {
                    mainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Close()));
                    return;
                }
                if (!windowLoadedHooked)
                {
                    windowLoadedHooked = true;
                    EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent, new RoutedEventHandler(OnAnyWindowLoaded));
                }
                if (!waitingForMainWindow.Contains(this))
                {
                    waitingForMainWindow.Add(this);
                }
            }
        }

        /// <summary>
        /// Closes the window. The argument is taken as callers pass it; the window closes the same
        /// way whatever it is.
        /// </summary>
        public void Close(bool? option = null)
        {
            waitingForMainWindow.Remove(this);
            if (window != null)
            {
                window.Close();
            }
        }

        private static void OnAnyWindowLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is SplashWindow || waitingForMainWindow.Count == 0)
            {
                return;
            }
            var managers = waitingForMainWindow.ToArray();
            waitingForMainWindow.Clear();
            // Closed after the loaded window has had its first render.
            ((Window)sender).Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                foreach (var manager in managers)
                {
                    manager.Close();
                }
            }));
        }

        private sealed class SplashWindow : Window
        {
            public SplashWindow(DXSplashScreenViewModel viewModel)
            {
                DataContext = viewModel;
                WindowStyle = WindowStyle.None;
                ResizeMode = ResizeMode.NoResize;
                ShowInTaskbar = false;
                SizeToContent = SizeToContent.WidthAndHeight;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                BorderBrush = SystemColors.ActiveBorderBrush;
                BorderThickness = new Thickness(1);
                MinWidth = 360;

                var panel = new StackPanel { Margin = new Thickness(24) };

                var logo = new Image { MaxHeight = 64, HorizontalAlignment = HorizontalAlignment.Left };
                logo.SetBinding(Image.SourceProperty, new Binding(nameof(DXSplashScreenViewModel.Logo)));
                panel.Children.Add(logo);

                var title = new TextBlock { FontSize = 20, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap };
                title.SetBinding(TextBlock.TextProperty, new Binding(nameof(DXSplashScreenViewModel.Title)));
                panel.Children.Add(title);

                var subtitle = new TextBlock { Margin = new Thickness(0, 4, 0, 0) };
                subtitle.SetBinding(TextBlock.TextProperty, new Binding(nameof(DXSplashScreenViewModel.Subtitle)));
                panel.Children.Add(subtitle);

                var status = new TextBlock { Margin = new Thickness(0, 16, 0, 4) };
                status.SetBinding(TextBlock.TextProperty, new Binding(nameof(DXSplashScreenViewModel.Status)));
                panel.Children.Add(status);

                var progress = new ProgressBar { Height = 6 };
                progress.SetBinding(ProgressBar.IsIndeterminateProperty, new Binding(nameof(DXSplashScreenViewModel.IsIndeterminate)));
                panel.Children.Add(progress);

                var copyright = new TextBlock { Margin = new Thickness(0, 16, 0, 0), FontSize = 11 };
                copyright.SetBinding(TextBlock.TextProperty, new Binding(nameof(DXSplashScreenViewModel.Copyright)));
                panel.Children.Add(copyright);

                Content = panel;
            }
        }
    }
}
