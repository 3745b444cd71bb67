/*
 * Hosts the about dialog and closes it when a ToViewMessage with MsgId -1 arrives on the
 * "AboutWindow" messenger token, so a view model can dismiss it without a window reference.
 */
using DevExpress.Mvvm;
using PnToModbusConfigurationTool.Models.POCO;
using System.Windows;

namespace PnToModbusConfigurationTool
{
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();

            Messenger.Default.Register<ToViewMessage>(this, "AboutWindow", OnWindowMessageReceived);
        }

        private void OnWindowMessageReceived(ToViewMessage message) 
        { 
            if (message.MsgId == -1)
            {
                this.Close();
            }
        }
    }
}
