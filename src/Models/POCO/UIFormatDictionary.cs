/*
 * Names a string-to-int dictionary as its own type, with no added members.
 */
using System.Collections.Generic;

namespace PnToModbusConfigurationTool.Models.POCO
{
    public class UIFormatDictionary : Dictionary<string, int>
    { }
}
