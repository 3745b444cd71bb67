using PnToModbusConfigurationTool.Models.Observable;
using System.Collections.Generic;

namespace PnToModbusConfigurationTool.Models.POCO
{
    /// <summary>
    /// A configuration saved by the user: the serial settings, the current mapping list and the
    /// imported modules.
    /// </summary>
    public class UserConfigurationSave
    {
        public List<ModbusParameterSettingLayout> ModbusParameterSettings { get; set; }

        public List<COMSlotSetting> COMSlotSettings { get; set; }

        public PNVendorInfo PnVendorInfo { get; set; }
    }
}
