// Stand-in for the DevExpress MVVM library: DXMessageBoxService, the message box service under the XAML core namespace.
using System.Windows;
using DevExpress.Mvvm.UI;

namespace DevExpress.Xpf.Core
{
    /// <summary>
    /// The same as MessageBoxService (no themed message box here).
    /// </summary>
    public class DXMessageBoxService : MessageBoxService
    {
        protected override Freezable CreateInstanceCore()
        {
            return new DXMessageBoxService();
        }
    }
}
