/*
 * Connection panel that blinks its status indicator when a ToViewMessage with MsgId 1 arrives on
 * the "PnConnectionView" token. Clicking the connect button sends a request to the main view model
 * to save the environment.
 */
using DevExpress.Mvvm;
using PnToModbusConfigurationTool.Models.POCO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PnToModbusConfigurationTool.Views
{
    public partial class PnConnectionView : UserControl
    {
        public PnConnectionView()
        {
            InitializeComponent();

            Messenger.Default.Register<ToViewMessage>(this, "PnConnectionView", OnViewModelMessageReceived);
        }

        /// <summary>
        /// 接收链接状态消息，显示在界面的状态指示灯是否闪烁
        /// </summary>
        /// <param name="message"></param>
        private void OnViewModelMessageReceived(ToViewMessage message)
        {
            switch (message.MsgId)
            {
                // 接收链接状态消息：更新主界面
                case 1:
                    {
                        // Looked up by key through the resource tree, so FindResource throws if
                        // "BlinkStoryboard" is missing; Begin restarts the blink each time a
                        // status message arrives.
                        Storyboard resource = FindResource("BlinkStoryboard") as Storyboard;
                        resource.Begin();
                    }
                    break;
            }
        }

        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            // Sends the same "SaveEnviroment" request as closing the main window, so the current
            // settings are stored when connecting.
            Messenger.Default.Send(new ToViewModelMessage { Content = "SaveEnviroment" }, "MainView");
        }
    }
}
