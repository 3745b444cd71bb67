/*
 * Holds the packages of one transfer and a cursor over them. A caller picks the public Build that
 * matches the Modbus side, then repeats TakeOne, sends the bytes, records the reply with
 * UpdateCurrentState, checks GetCurrentState and calls Forward, until IsCompleted. Calling Build
 * again restarts from package 0, and Dispose returns to the empty state.
 */
using PnToModbusConfigurationTool.Models.Enums;
using PnToModbusConfigurationTool.Models.Observable;
using PnToModbusConfigurationTool.Models.POCO;
using PnToModbusConfigurationTool.Models.Protocol;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace PnToModbusConfigurationTool.Utils
{
    /// <summary>
    /// Cuts the DeviceInfo of a configuration into packages of 1024 bytes and tracks which one is
    /// sent and acknowledged. A package is "pn2et" + index (UInt16) + count (UInt16) + chunk.
    /// </summary>
    public class ConfigWrapper : IDisposable
    {
        public enum Mode
        {
            /// <summary>
            /// One package at a time, each waiting for its acknowledgement.
            /// </summary>
            OnePackage
        }

        public const int PackageSize = 1024;

        private List<byte[]> _packages = new List<byte[]>();
        /// <summary>
        /// One acknowledgement flag per package, at the same index as in _packages; each Build
        /// resets them all to false.
        /// </summary>
        private bool[] _states = new bool[0];

        public ConfigWrapper(Mode mode)
        {
        }

        /// <summary>
        /// Read when Build runs, so it must be set before Build; a later change only reaches the
        /// next build.
        /// </summary>
        public ModbusTypes ModbusType { get; set; }

        public int CurrentIndex { get; private set; }

        public int TotalCount => _packages.Count;

        /// <summary>
        /// Serial build: the six port settings, no Modbus TCP entries.
        /// </summary>
        public void Build(ObservableCollection<ModbusParameterSettingLayout> parameterSettings, ObservableCollection<COMSlotSetting> slotSettings, LocalIPLayout localIPLayout)
        {
            // The Modbus TCP list is left empty, so all 50 TCP entries of the payload are zero.
            Build(parameterSettings.ToList(), new List<ModbusTcpInfo>(), slotSettings, localIPLayout);
        }

        /// <summary>
        /// Modbus TCP build: the partner list, no serial settings.
        /// </summary>
        public void Build(ObservableCollection<ModbusTcpInfo> modbusTcpInfos, ObservableCollection<COMSlotSetting> slotSettings, LocalIPLayout localIPLayout)
        {
            // Here the six serial entries of the payload are zero instead.
            Build(new List<ModbusParameterSettingLayout>(), modbusTcpInfos.ToList(), slotSettings, localIPLayout);
        }

        private void Build(List<ModbusParameterSettingLayout> parameterSettings, List<ModbusTcpInfo> modbusTcpInfos, ObservableCollection<COMSlotSetting> slotSettings, LocalIPLayout localIPLayout)
        {
            // A null slot list becomes empty, which sends a count of 0 and 100 zero mappings.
            var deviceInfo = new DeviceInfo()
            {
                ModbusType = ModbusType,
                ModbusParameterSettings = parameterSettings,
                ModbusTcpInfos = modbusTcpInfos,
                COMSlotSettings = slotSettings?.ToList() ?? new List<COMSlotSetting>()
            };
            // Without a layout the DeviceInfo keeps its own default LocalIPInfo.
            if (localIPLayout != null)
            {
                deviceInfo.LocalIPInfo = new LocalIPInfo()
                {
                    IPAddressUInt = StringExtension.ConvertIpToHex(localIPLayout.IPAddress.ToString()),
                    MaskUInt = StringExtension.ConvertIpToHex(localIPLayout.Mask.ToString()),
                    GatewayUInt = StringExtension.ConvertIpToHex(localIPLayout.Gateway.ToString()),
                    PortUInt = localIPLayout.Port,
                    MasterUInt = localIPLayout.MasterSlave
                };
            }

            // The payload is 4396 bytes, so chunks of at most 1024 bytes give five: four full ones
            // and a last one of 300 bytes.
            var chunks = StringExtension.SplitByteArray(deviceInfo.ToBytes(), PackageSize);
            var header = Encoding.ASCII.GetBytes(LiCommando.WriteDeviceInfo);
            _packages = new List<byte[]>();
            for (int i = 0; i < chunks.Count; i++)
            {
                // With the five-byte header "pn2et", a full package is 5 + 4 + 1024 = 1033 bytes.
                var package = new byte[header.Length + 4 + chunks[i].Length];
                header.CopyTo(package, 0);
                // The index is zero-based and the count is the total, both two bytes in
                // BitConverter's byte order: the third of five packages carries 2, then 5.
                BitConverter.GetBytes((ushort)i).CopyTo(package, header.Length);
                BitConverter.GetBytes((ushort)chunks.Count).CopyTo(package, header.Length + 2);
                chunks[i].CopyTo(package, header.Length + 4);
                _packages.Add(package);
            }
            _states = new bool[_packages.Count];
            CurrentIndex = 0;
        }

        /// <summary>
        /// The current package, or null once all are done.
        /// </summary>
        public byte[] TakeOne()
        {
            // Before any Build the list is empty, so this also returns null.
            return IsInProgress() ? _packages[CurrentIndex] : null;
        }

        public void UpdateCurrentState(bool acknowledged)
        {
            if (IsInProgress())
            {
                _states[CurrentIndex] = acknowledged;
            }
        }

        public bool GetCurrentState()
        {
            return IsInProgress() && _states[CurrentIndex];
        }

        /// <summary>
        /// Forward does not check the acknowledgement; the caller must check GetCurrentState first,
        /// or an unacknowledged package is skipped.
        /// </summary>
        public void Forward()
        {
            if (IsInProgress())
            {
                CurrentIndex++;
            }
        }

        public bool IsInProgress()
        {
            return CurrentIndex < _packages.Count;
        }

        public bool IsCompleted()
        {
            // This needs at least one package, whereas IsInProgress only needs the cursor at the
            // end. A wrapper never built, or just disposed, is therefore neither in progress nor
            // complete.
            return _packages.Count > 0 && CurrentIndex >= _packages.Count;
        }

        public void Dispose()
        {
            _packages = new List<byte[]>();
            _states = new bool[0];
            CurrentIndex = 0;
        }
    }
}
