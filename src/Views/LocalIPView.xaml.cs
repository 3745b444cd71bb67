/*
 * User control for local IP content; its code-behind only loads the XAML layout.
 */
using System.Windows.Controls;

namespace PnToModbusConfigurationTool.Views
{
    /// <summary>
    /// LocalIPView.xaml 的交互逻辑
    /// </summary>
    public partial class LocalIPView : UserControl
    {
        public LocalIPView()
        {
            InitializeComponent();
        }
    }
}
