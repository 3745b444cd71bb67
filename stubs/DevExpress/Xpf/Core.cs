// Stand-in for the DevExpress WPF controls: themes as plain settings, tab control, button and startup splash.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.Core
{
    public static class CompatibilitySettings
    {
        public static bool UseLightweightThemes { get; set; }
    }

    public static class ApplicationThemeHelper
    {
        public static string ApplicationThemeName { get; set; }
    }

    public class LightweightTheme
    {
        public static readonly LightweightTheme Office2019Colorful = new LightweightTheme { Name = "Office2019Colorful" };

        public string Name { get; private init; }
    }

    public class SimpleButton : Button
    {
    }

    public class TabControlSelectionChangingEventArgs : EventArgs
    {
    }

    // SelectionChanging is raised once per change, before the change is reported.
    public class DXTabControl : TabControl
    {
        public event EventHandler<TabControlSelectionChangingEventArgs> SelectionChanging;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            SelectionChanging?.Invoke(this, new TabControlSelectionChangingEventArgs());
            base.OnSelectionChanged(e);
        }
    }

    // A small window showing the view model; with autoClose it closes once another window has loaded.
    public class SplashScreenManager
    {
        private readonly DXSplashScreenViewModel viewModel;
        private readonly bool topmost;
        private Window window;

        private SplashScreenManager(DXSplashScreenViewModel viewModel, bool topmost)
        {
            this.viewModel = viewModel;
            this.topmost = topmost;
        }

        public static SplashScreenManager CreateThemed(DXSplashScreenViewModel viewModel, bool topmost)
        {
            return new SplashScreenManager(viewModel, topmost);
        }

        public void ShowOnStartup(bool autoClose)
        {
            var panel = new StackPanel { Margin = new Thickness(24), MinWidth = 320 };
            var logo = new Image { MaxHeight = 64, HorizontalAlignment = HorizontalAlignment.Left };
            logo.SetBinding(Image.SourceProperty, "Logo");
            panel.Children.Add(logo);
            foreach (var name in new[] { "Title", "Subtitle", "Status" })
            {
                var text = new TextBlock { Margin = new Thickness(0, 4, 0, 4), FontSize = name == "Title" ? 20 : 12 };
                text.SetBinding(TextBlock.TextProperty, name);
                panel.Children.Add(text);
            }
            var progress = new ProgressBar { Height = 6 };
            progress.SetBinding(ProgressBar.IsIndeterminateProperty, "IsIndeterminate");
            panel.Children.Add(progress);
            var copyright = new TextBlock { Margin = new Thickness(0, 12, 0, 0) };
            copyright.SetBinding(TextBlock.TextProperty, "Copyright");
            panel.Children.Add(copyright);
            window = new Window
            {
                DataContext = viewModel,
                Content = panel,
                Topmost = topmost,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            window.Show();
            // The first window made would stay the application's MainWindow: leave that place free.
            if (Application.Current?.MainWindow == window)
            {
                Application.Current.MainWindow = null;
            }
            if (autoClose)
            {
                EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent, new RoutedEventHandler((sender, e) =>
                {
                    if (window != null && sender != window)
                    {
                        window.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Close()));
                    }
                }));
            }
        }

        public void Close(bool? option = null)
        {
            window?.Close();
            window = null;
        }
    }
}

namespace DevExpress.Mvvm
{
    public class DXSplashScreenViewModel : BindableBase
    {
        public string Title { get => GetProperty(() => Title); set => SetProperty(() => Title, value); }

        public string Subtitle { get => GetProperty(() => Subtitle); set => SetProperty(() => Subtitle, value); }

        public string Copyright { get => GetProperty(() => Copyright); set => SetProperty(() => Copyright, value); }

        public string Status { get => GetProperty(() => Status); set => SetProperty(() => Status, value); }

        public bool IsIndeterminate { get => GetProperty(() => IsIndeterminate); set => SetProperty(() => IsIndeterminate, value); }

        public object Logo { get => GetProperty(() => Logo); set => SetProperty(() => Logo, value); }
    }
}
