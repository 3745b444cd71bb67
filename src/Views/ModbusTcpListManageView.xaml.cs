/*
 * List view that opens the Modbus TCP creation dialog without blocking, centered over the main
 * window, and hands the dialog this view's parent view model.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using System.Windows.Controls;

namespace PnToModbusConfigurationTool.Views
{
    /// <summary>
    /// ModbusTcpListManageView.xaml 的交互逻辑
    /// </summary>
    public partial class ModbusTcpListManageView : UserControl
    {
        public ModbusTcpListManageView()
        {
            InitializeComponent();
        }

        private void btnShowCreationDialog_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var creationDialog = new ModbusTcpCreationDialog()
            {
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                Owner = App.Current.GetMainWindow(),
                Topmost = true
            };

            // 获取虚拟视图的父视图模型，并传递给ModbusTcpCreationDialog
            var pViewModel = (this.DataContext as ISupportParentViewModel).ParentViewModel;
            // Requires this view's DataContext to implement ISupportParentViewModel; otherwise the
            // as-cast above yields null and the dereference throws.
            creationDialog.DataContext.SetParentViewModel(pViewModel);

            // Show rather than ShowDialog, so the main window stays usable while Topmost keeps the
            // dialog above it.
            creationDialog.Show();
        }
    }
}
