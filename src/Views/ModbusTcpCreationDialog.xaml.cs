/*
 * Window for creating a Modbus TCP entry, closed by a ToViewMessage with MsgId -1 sent to the
 * "ModbusTcpCreationDialog" token.
 */
using DevExpress.Mvvm;
using PnToModbusConfigurationTool.Models.POCO;
using System.Windows;

namespace PnToModbusConfigurationTool.Views
{
    public partial class ModbusTcpCreationDialog : Window
    {
        public ModbusTcpCreationDialog()
        {
            InitializeComponent();

            Messenger.Default.Register<ToViewMessage>(this, "ModbusTcpCreationDialog", OnWindowMessageReceived);
        }

        private void OnWindowMessageReceived(ToViewMessage message)
        {
            if (message.MsgId == -1)
            {
                if (this.Owner != null)
                {
                    // Activates the owner before closing so focus returns to it; the opener shows
                    // this dialog modelessly and Topmost.
                    this.Owner.Activate();                    
                }

                this.Close();
            }
        }
    }
}
