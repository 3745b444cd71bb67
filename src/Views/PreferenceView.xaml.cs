/*
 * Preference panel whose DataContext is resolved from ServiceLocator, at runtime only.
 */
using PnToModbusConfigurationTool.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace PnToModbusConfigurationTool.Views
{
    /// <summary>
    /// PreferenceView.xaml 的交互逻辑
    /// </summary>
    public partial class PreferenceView : UserControl
    {
        public PreferenceView()
        {
            InitializeComponent();

            // 在视图被创建时进行 ViewModel 的初始化  (解决设计期间使用 ServiceLocationProvider 导致的崩溃问题)
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()) == false)
            {
                // Skipped in the designer, where no provider is set and Ioc would throw. The
                // DataContext is null if ProgramPreferenceViewModel is not registered.
                DataContext = ServiceLocator.Ioc<ProgramPreferenceViewModel>();
            }
        }
    }
}
