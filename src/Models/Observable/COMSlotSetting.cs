/*
 * Holds one mapping as 18 ushort values plus two UI-only members, each stored through
 * BindableBase's GetProperty and SetProperty so bound grid cells follow changes.
 * DeviceInfo.ToBytes writes the ushort values in its own explicit list, which matches the order
 * declared here from comPort to ModbusTcpIndex, two bytes each, for 36 bytes per mapping.
 * Reordering these declarations leaves the payload unchanged, but adding or removing a value needs
 * that list changed too.
 */
using DevExpress.Mvvm;

namespace PnToModbusConfigurationTool.Models.Observable
{
    /// <summary>
    /// One mapping of a PROFINET module to Modbus registers, edited in place by the grid.
    /// </summary>
    public class COMSlotSetting : BindableBase
    {
        /// <summary>
        /// ToBytes fills unused mapping slots from a new COMSlotSetting, so whatever an untouched
        /// instance returns is what those slots carry.
        /// </summary>
        public ushort comPort { get => GetProperty(() => comPort); set => SetProperty(() => comPort, value); }
        public ushort DataChanges { get => GetProperty(() => DataChanges); set => SetProperty(() => DataChanges, value); }
        public ushort DataHold { get => GetProperty(() => DataHold); set => SetProperty(() => DataHold, value); }
        public ushort HighLowBit { get => GetProperty(() => HighLowBit); set => SetProperty(() => HighLowBit, value); }
        public ushort ProhibitSending { get => GetProperty(() => ProhibitSending); set => SetProperty(() => ProhibitSending, value); }
        public ushort funcode { get => GetProperty(() => funcode); set => SetProperty(() => funcode, value); }
        public ushort insize { get => GetProperty(() => insize); set => SetProperty(() => insize, value); }
        public ushort outsize { get => GetProperty(() => outsize); set => SetProperty(() => outsize, value); }
        public ushort modbus_offset { get => GetProperty(() => modbus_offset); set => SetProperty(() => modbus_offset, value); }
        public ushort modbus_sizeof { get => GetProperty(() => modbus_sizeof); set => SetProperty(() => modbus_sizeof, value); }
        public ushort module { get => GetProperty(() => module); set => SetProperty(() => module, value); }
        public ushort submodule { get => GetProperty(() => submodule); set => SetProperty(() => submodule, value); }
        public ushort number { get => GetProperty(() => number); set => SetProperty(() => number, value); }
        public ushort slot { get => GetProperty(() => slot); set => SetProperty(() => slot, value); }
        public ushort subslot { get => GetProperty(() => subslot); set => SetProperty(() => subslot, value); }
        public ushort start_address { get => GetProperty(() => start_address); set => SetProperty(() => start_address, value); }
        public ushort slave_Node_Address { get => GetProperty(() => slave_Node_Address); set => SetProperty(() => slave_Node_Address, value); }
        public ushort ModbusTcpIndex { get => GetProperty(() => ModbusTcpIndex); set => SetProperty(() => ModbusTcpIndex, value); }
        /// <summary>
        /// DeviceInfo.ToBytes never writes SelectedModule or IsFixed; they live only on the object.
        /// </summary>
        public PNModule SelectedModule { get => GetProperty(() => SelectedModule); set => SetProperty(() => SelectedModule, value); }
        public bool IsFixed { get => GetProperty(() => IsFixed); set => SetProperty(() => IsFixed, value); }
    }
}
