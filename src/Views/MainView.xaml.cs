/*
 * Main view user control. Its tab selection-changing handler is empty, so tab switches are never
 * cancelled here.
 */
using DevExpress.Xpf.Core;
using System.Windows.Controls;

namespace PnToModbusConfigurationTool.Views
{    
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }

        private void DXTabControl_SelectionChanging(object sender, TabControlSelectionChangingEventArgs e)
        {
        }
    }
}
