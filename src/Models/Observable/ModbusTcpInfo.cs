/*
 * Holds one partner for the Modbus TCP grid; DeviceInfo.ToBytes writes every member except
 * IsSelected, 14 bytes per entry.
 */
using DevExpress.Mvvm;

namespace PnToModbusConfigurationTool.Models.Observable
{
    /// <summary>
    /// One Modbus TCP partner. IsSelected mirrors the grid selection for Delete.
    /// </summary>
    public class ModbusTcpInfo : BindableBase
    {
        public ushort MasterSlave { get => GetProperty(() => MasterSlave); set => SetProperty(() => MasterSlave, value); }
        public ushort ModbusTcpIndex { get => GetProperty(() => ModbusTcpIndex); set => SetProperty(() => ModbusTcpIndex, value); }
        /// <summary>
        /// Kept as text. ToBytes writes 0 for null or empty, and otherwise the UInt32 from
        /// StringExtension.ConvertIpToHex.
        /// </summary>
        public string IPAddress { get => GetProperty(() => IPAddress); set => SetProperty(() => IPAddress, value); }
        /// <summary>
        /// Port fits 0 to 65535, both here and in its two payload bytes.
        /// </summary>
        public ushort Port { get => GetProperty(() => Port); set => SetProperty(() => Port, value); }
        public ushort ComResWaitTimerOut { get => GetProperty(() => ComResWaitTimerOut); set => SetProperty(() => ComResWaitTimerOut, value); }
        public ushort ComScanInterval { get => GetProperty(() => ComScanInterval); set => SetProperty(() => ComScanInterval, value); }
        public bool IsSelected { get => GetProperty(() => IsSelected); set => SetProperty(() => IsSelected, value); }
    }
}
