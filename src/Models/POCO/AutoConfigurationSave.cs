/*
 * Groups one configuration's settings in a single object: the vendor info, the Modbus parameter
 * and TCP setting lists, the slot mappings keyed by ModbusTypes, the target endpoint and the
 * Modbus type held as a plain int.
 */
using PnToModbusConfigurationTool.Models.Enums;
using PnToModbusConfigurationTool.Models.Observable;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PnToModbusConfigurationTool.Models.POCO
{
    public class AutoConfigurationSave
    {
        public PNVendorInfo PnVendorInfo { get; set; }

        public List<ModbusParameterSettingLayout> ModbusParameterSettings { get; set; }

        public List<ModbusTcpInfo> ModbusTcpSettings { get; set; }

        public Dictionary<ModbusTypes, ObservableCollection<COMSlotSetting>> RelationMappingDictionary { get; set; }

        public PnConnectionLayout TargetEndPoint { get; set; }

        public int ModbusType { get; set; }
    }
}
