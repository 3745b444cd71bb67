/*
 * Main shell window that restores and persists the maximized state through
 * ProgramPreferenceFactory. It routes ToViewMessage ids on the "MainWindow" token either to
 * shutdown or to modal child windows. When closing, it asks the main view model to save its
 * environment. StateChanged is attached only after Loaded has applied the saved state, so
 * restoring the maximized state is not written back as a change.
 */
using DevExpress.Mvvm;
using PnToModbusConfigurationTool.AppContext;
using PnToModbusConfigurationTool.Models.POCO;
using PnToModbusConfigurationTool.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;

namespace PnToModbusConfigurationTool
{
    public partial class MainWindow : Window
    {
        // 保存主窗体的最大最小化状态
        private WindowState CurrentWindowState;

        public MainWindow()
        {
            InitializeComponent();

            Messenger.Default.Register<ToViewMessage>(this, "MainWindow", OnWindowMessageReceived);

            Loaded += MainWindow_Loaded;
            Closed += MainWindow_Closed;
            Closing += MainWindow_Closing;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Captured before the preferences are applied and refreshed after a possible maximize,
            // so the first StateChanged only reacts to changes made afterwards.
            CurrentWindowState = this.WindowState;

            var poSave = ProgramPreferenceFactory.Open();
            if (poSave != null)
            {
                if (poSave.Maximized)
                {
                    this.WindowState = WindowState.Maximized;
                }
                
                CurrentWindowState = this.WindowState;

                // Removing before adding keeps the handler from being attached twice if Loaded
                // fires more than once.
                this.StateChanged -= MainWindow_StateChanged;
                this.StateChanged += MainWindow_StateChanged;
            }
                        
            //已经使用项目的ShowOnStartup(true)注明启动等待页面
            App.StartupSplashManager?.Close(false); // 关闭启动界面            
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            var winState = this.WindowState;
            // Saves only real changes. Going from Maximized to Normal stores Maximized = false,
            // and Minimized also stores false.
            if (CurrentWindowState != winState)
            {
                CurrentWindowState = winState;

                var poSave = ProgramPreferenceFactory.Open();
                if (poSave != null)
                {
                    poSave.Maximized = (CurrentWindowState == WindowState.Maximized);
                    ProgramPreferenceFactory.Update(poSave);
                }
            }
        }
        
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Sent while the window still exists, with "SaveEnviroment" addressed to the
            // "MainView" token so the receiving view model can persist its state.
            Messenger.Default.Send(new ToViewModelMessage { Content = "SaveEnviroment" }, "MainView");
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
        }

        private void OnWindowMessageReceived(ToViewMessage message)
        {
            // Id -1 shuts the application down, 3 opens About, 4 opens Preferences and 5 opens the
            // update log, each as a modal dialog owned by this window; any other id is ignored.
            switch (message.MsgId)
            {
                    // 退出程序
                    case -1:
                        { 
                            App.Current.Shutdown();
                        }
                        break;                    
                    case 5:
                        {
                            new UpdateLogWindow() { Owner = this }.ShowDialog();
                        }
                        break;
                    case 3:
                        {
                            new AboutWindow() { Owner = this }.ShowDialog();
                        }
                        break;
                    case 4:
                        {
                            new PreferenceWindow() { Owner = this }.ShowDialog();
                        }
                        break;
            }
        }
    }
}
