/*
 * Message type that carries a single text content string.
 */
namespace PnToModbusConfigurationTool.Models.POCO
{
    public class ToViewModelMessage
    {
        public string Content { get; set; }
    }
}
