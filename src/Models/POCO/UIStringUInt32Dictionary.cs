/*
 * Names a string-to-uint dictionary as its own type, with no added members.
 */
using System.Collections.Generic;

namespace PnToModbusConfigurationTool.Models.POCO
{
    public class UIStringUInt32Dictionary : Dictionary<string, uint>
    { }
}
