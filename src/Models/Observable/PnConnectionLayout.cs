using DevExpress.Mvvm;

namespace PnToModbusConfigurationTool.Models.Observable
{
    /// <summary>
    /// The gateway's endpoint: IP address as text and port.
    /// </summary>
    public class PnConnectionLayout : BindableBase
    {
        public string IPAddress { get => GetProperty(() => IPAddress); set => SetProperty(() => IPAddress, value); }
        public int? Port { get => GetProperty(() => Port); set => SetProperty(() => Port, value); }
    }
}
