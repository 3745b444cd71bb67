/*
 * Holds program options: whether to load the last configuration, the last used file locations, a
 * default connection, window and panel flags, and an Id. Maximized starts true, and the other
 * flags start false.
 */
using PnToModbusConfigurationTool.Models.Observable;

namespace PnToModbusConfigurationTool.Models.POCO
{
    public class ProgramOptionSave
    {

        public int Id { get; set; }

        public bool LoadLastConfig { get; set; }
        public string LastOpenProfinetFileLocation { get; set; }
        public string LastUserConfigSaveLocation { get; set; }
        public string LastUserConfigOpenLocation { get; set; }
        public PnConnectionLayout DefaultConnection { get; set; }
        public bool Maximized { get; set; } = true;

        public bool ShowDebug { get; set; }
        public bool HideNewPanel { get; set; }

    }
}
