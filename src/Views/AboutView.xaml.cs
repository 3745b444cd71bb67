/*
 * User control for the about content; its code-behind only loads the XAML layout.
 */
using System.Windows.Controls;

namespace PnToModbusConfigurationTool.Views
{
    /// <summary>
    /// AboutView.xaml 的交互逻辑
    /// </summary>
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
