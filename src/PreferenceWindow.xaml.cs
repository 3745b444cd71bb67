/*
 * Hosts the preferences dialog and closes it when a ToViewMessage with MsgId -1 arrives on the
 * "PreferenceWindow" token, so a view model can dismiss it without a window reference.
 */
using DevExpress.Mvvm;
using PnToModbusConfigurationTool.Models.POCO;
using System.Windows;

namespace PnToModbusConfigurationTool
{
    /// <summary>
    /// PreferenceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PreferenceWindow : Window
    {
        public PreferenceWindow()
        {
            InitializeComponent();

            Messenger.Default.Register<ToViewMessage>(this, "PreferenceWindow", OnWindowMessageReceived);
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
