using PnToModbusConfigurationTool.Models.Enums;
using PnToModbusConfigurationTool.Models.Observable;
using PnToModbusConfigurationTool.Models.Protocol;
using System.Collections.Generic;
using PnToModbusConfigurationTool.Utils;
using System.IO;

namespace PnToModbusConfigurationTool.Models.POCO
{
    /// <summary>
    /// Payload of "pn2et": the configuration in one fixed layout, little-endian, 4396 bytes.
    /// Entries not used are zero.
    /// <code>
    /// offset  size  field
    ///      0     2  ModbusType (UInt16)
    ///      2    20  LocalIPInfo: IPAddress, Mask, Gateway, Port, Master (UInt32 each)
    ///     22    72  6 serial settings of 12 bytes: Number (UInt16), BaudRate (UInt32),
    ///               Format, ComResWaitTimerOut, ComScanInterval (UInt16 each)
    ///     94   700  50 Modbus TCP entries of 14 bytes: MasterSlave, ModbusTcpIndex (UInt16 each),
    ///               IPAddress (UInt32), Port, ComResWaitTimerOut, ComScanInterval (UInt16 each)
    ///    794     2  number of mappings (UInt16)
    ///    796  3600  100 mappings of 36 bytes, 18 UInt16 each: comPort, DataChanges, DataHold,
    ///               HighLowBit, ProhibitSending, funcode, insize, outsize, modbus_offset,
    ///               modbus_sizeof, module, submodule, number, slot, subslot, start_address,
    ///               slave_Node_Address, ModbusTcpIndex
    /// </code>
    /// </summary>
    public class DeviceInfo
    {
        public const int SerialCount = 6;
        public const int ModbusTcpCount = 50;
        public const int MappingCount = 100;

        public ModbusTypes ModbusType { get; set; }
        public LocalIPInfo LocalIPInfo { get; set; } = new LocalIPInfo();
        public List<ModbusParameterSettingLayout> ModbusParameterSettings { get; set; } = new List<ModbusParameterSettingLayout>();
        public List<ModbusTcpInfo> ModbusTcpInfos { get; set; } = new List<ModbusTcpInfo>();
        public List<COMSlotSetting> COMSlotSettings { get; set; } = new List<COMSlotSetting>();

        public byte[] ToBytes()
        {
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream);

            writer.Write((ushort)ModbusType);
            writer.Write(LocalIPInfo.IPAddressUInt);
            writer.Write(LocalIPInfo.MaskUInt);
            writer.Write(LocalIPInfo.GatewayUInt);
            writer.Write(LocalIPInfo.PortUInt);
            writer.Write(LocalIPInfo.MasterUInt);

            for (int i = 0; i < SerialCount; i++)
            {
                var item = i < ModbusParameterSettings.Count ? ModbusParameterSettings[i] : new ModbusParameterSettingLayout();
                writer.Write(item.Number);
                writer.Write(item.BaudRate);
                writer.Write((ushort)item.Format);
                writer.Write(item.ComResWaitTimerOut);
                writer.Write(item.ComScanInterval);
            }

            for (int i = 0; i < ModbusTcpCount; i++)
            {
                var item = i < ModbusTcpInfos.Count ? ModbusTcpInfos[i] : new ModbusTcpInfo();
                writer.Write(item.MasterSlave);
                writer.Write(item.ModbusTcpIndex);
                writer.Write(string.IsNullOrEmpty(item.IPAddress) ? 0u : StringExtension.ConvertIpToHex(item.IPAddress));
                writer.Write(item.Port);
                writer.Write(item.ComResWaitTimerOut);
                writer.Write(item.ComScanInterval);
            }

            var count = Math.Min(COMSlotSettings.Count, MappingCount);
            writer.Write((ushort)count);
            for (int i = 0; i < MappingCount; i++)
            {
                var item = i < count ? COMSlotSettings[i] : new COMSlotSetting();
                foreach (var value in new[] { item.comPort, item.DataChanges, item.DataHold, item.HighLowBit, item.ProhibitSending,
                    item.funcode, item.insize, item.outsize, item.modbus_offset, item.modbus_sizeof, item.module, item.submodule,
                    item.number, item.slot, item.subslot, item.start_address, item.slave_Node_Address, item.ModbusTcpIndex })
                {
                    writer.Write(value);
                }
            }

            writer.Flush();
            return stream.ToArray();
        }
    }
}
