/*
 * Internal message carrying text content and an id that defaults to 1.
 */
namespace PnToModbusConfigurationTool.Models.POCO
{
    class ToViewMessage
    {
        public string Content { get; set; }
        public int MsgId { get; set; } = 1;
    }
}
