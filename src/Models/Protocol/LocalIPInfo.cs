/*
 * Local IP settings as unsigned integers, mirroring LocalIPLayout's fields; MasterUInt defaults to
 * 1.
 */
namespace PnToModbusConfigurationTool.Models.Protocol
{
    public class LocalIPInfo
    {
        public uint IPAddressUInt { get; set; }
        public uint MaskUInt { get; set; }
        public uint GatewayUInt { get; set; }
        public uint PortUInt { get; set; }
        public uint MasterUInt { get; set; } = 1;
    }
}
