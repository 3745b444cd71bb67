/*
 * Sets up the WPF application before any window exists: DevExpress lightweight theme, service
 * locator, unhandled-exception logging, Chinese UI culture and software-only rendering. It then
 * shows a themed splash screen whose subtitle is the assembly version. OnStartup creates and shows
 * MainWindow and keeps it, so other views can use it as a dialog owner through GetMainWindow.
 * Unhandled exceptions are logged with NLog and reported in a message box, which is marshalled to
 * the UI dispatcher when the exception arrives on another thread.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using System;
using System.Reflection;
using System.Runtime;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace PnToModbusConfigurationTool
{   
    public partial class App : Application
    {
        private Window _MainWindow;

        public App()
        {
            // Enabled before the Office2019Colorful lightweight theme is assigned below, because
            // that theme belongs to the lightweight family.
            CompatibilitySettings.UseLightweightThemes = true;

            // Runs in the constructor so the provider exists before any view, such as
            // PreferenceView, calls ServiceLocator.Ioc; the factory is invoked once, immediately.
            ServiceLocator.SetLocatorProvider(() => new PnToModbusConfigurationTool.AppContext.ServiceLocatorProvider());
                

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture("zh-Hans");

            ApplicationThemeHelper.ApplicationThemeName = LightweightTheme.Office2019Colorful.Name;

            RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;

            // 创建并显示启动界面
            var splashScreenViewModel = new DXSplashScreenViewModel
            {
                Title = "PN TO MODBUS\r\nCONFIGURATION TOOL",
                Subtitle = this.GetVersion(),
                Copyright = "All rights reserved.",
                Status = "正在启动程序...",
                IsIndeterminate = true,
                Logo = null
            };

            var startupSplashManager = SplashScreenManager.CreateThemed(splashScreenViewModel, false);
                        
            startupSplashManager.ShowOnStartup(true);
        }

        protected string GetVersion()
        {
            var assembly = Assembly.GetExecutingAssembly();
            
            return assembly.GetName().Version.ToString(3);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);           
            
            _MainWindow = new MainWindow();
                        
            _MainWindow.Show();
        }

        /// <summary>
        /// Hides Application.Current behind a typed cast so callers can reach GetMainWindow; the
        /// cast throws if the running application is not this class.
        /// </summary>
        public static new App Current => (App)Application.Current;
        
        public static SplashScreenManager StartupSplashManager { get; private set; }

        public Window GetMainWindow() => _MainWindow;

        /// <summary>
        /// Falls back to a direct MessageBox when there is no application or dispatcher. On the UI
        /// thread the stack trace is shown; from any other thread the message text is shown through
        /// Dispatcher.Invoke.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // 记录异常日志
            var exception = e.ExceptionObject as Exception;

            if (exception != null)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(exception);

                if (Current == null)
                {
                    MessageBox.Show("发生了未知的异常：" + exception.Message);
                    return;
                }

                if (Current.Dispatcher == null)
                {
                    MessageBox.Show("发生了未知的异常：" + exception.Message);
                    return;
                }

                if (Current.Dispatcher.CheckAccess())
                {
                    MessageBox.Show("发生了未知的异常：" + exception.StackTrace);                        
                    return;
                }
                else
                {
                    Current.Dispatcher.Invoke(() => {
                        MessageBox.Show("发生了未知的异常：" + exception.Message);                            
                    });
                }
            }
        }        
    }
}
