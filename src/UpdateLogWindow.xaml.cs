/*
 * Update log window that only loads its XAML; MainWindow opens it modally for message id 5.
 */
using System.Windows;

namespace PnToModbusConfigurationTool
{
    /// <summary>
    /// UpdateLogWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateLogWindow : Window
    {
        public UpdateLogWindow()
        {
            InitializeComponent();
        }
    }
}
