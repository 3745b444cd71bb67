/*
 * Header and content text of one command, as CommandoExtension builds and encodes it.
 */
namespace PnToModbusConfigurationTool.Models.POCO
{
    public class LiPromiseTerm
    {
        public string Header { get; set; }
        public string Content { get; set; }
    }
}
