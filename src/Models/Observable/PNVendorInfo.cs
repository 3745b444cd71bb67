using DevExpress.Mvvm;
using System.Collections.ObjectModel;

namespace PnToModbusConfigurationTool.Models.Observable
{
    /// <summary>
    /// The modules imported from the GSDML file. Input and Output are never null.
    /// </summary>
    public class PNVendorInfo : BindableBase
    {
        public ObservableCollection<PNModule> Input { get => GetProperty(() => Input); set => SetProperty(() => Input, value ?? new ObservableCollection<PNModule>()); }
        public ObservableCollection<PNModule> Output { get => GetProperty(() => Output); set => SetProperty(() => Output, value ?? new ObservableCollection<PNModule>()); }

        public PNVendorInfo()
        {
            Input = new ObservableCollection<PNModule>();
            Output = new ObservableCollection<PNModule>();
        }
    }
}
