using DevExpress.Mvvm;

namespace PnToModbusConfigurationTool.Models.Observable
{
    /// <summary>
    /// One input or output module of the imported GSDML file.
    /// </summary>
    public class PNModule : BindableBase
    {
        /// <summary>
        /// The status module every gateway carries; MainViewModel.CheckPNModule knows it by these
        /// values.
        /// </summary>
        public static PNModule FixedModule = new PNModule()
        {
            Name = "DataItem_CH1_status_dword_inputdata_0_Name",
            ModuleID = 0x0105,
            SubModuleID = 0x0104,
            ByteLen = 4
        };

        public string Name { get => GetProperty(() => Name); set => SetProperty(() => Name, value); }
        public uint ModuleID { get => GetProperty(() => ModuleID); set => SetProperty(() => ModuleID, value); }
        public uint SubModuleID { get => GetProperty(() => SubModuleID); set => SetProperty(() => SubModuleID, value); }
        public int ByteLen { get => GetProperty(() => ByteLen); set => SetProperty(() => ByteLen, value); }
    }
}
