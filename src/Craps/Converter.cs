/*
 * Turns GSDML text into a PNVendorInfo whose Input and Output lists hold one PNModule per Input or
 * Output element, in document order. From walks ModuleItem, then VirtualSubmoduleItem, then IOData
 * with the Elements helper. It carries the ident numbers parsed by ParseNumber down to
 * CreateModule, which names the module after its first DataItem and adds up SizeOf over all of
 * them.
 */
using PnToModbusConfigurationTool.Models.Observable;
using System.Globalization;
using System.Xml.Linq;

namespace PnToModbusConfigurationTool.Craps
{
    /// <summary>
    /// Reads the input and output modules of a GSDML file. Element names are matched without
    /// their namespace.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Each ModuleItem gives one PNModule per IOData Input and Output of its virtual
        /// submodules. Text that is not XML throws.
        /// </summary>
        public static PNVendorInfo From(string text)
        {
            var document = XDocument.Parse(text);
            var vendorInfo = new PNVendorInfo();

            // Elements searches all descendants, not just children, so a ModuleItem at any depth
            // counts and each submodule finds IOData nested anywhere below it.
            foreach (var moduleItem in Elements(document.Root, "ModuleItem"))
            {
                // A missing ident attribute gives 0; a value that is neither 0x-hex nor decimal
                // makes uint.Parse throw, which ends the whole import.
                var moduleId = ParseNumber((string)moduleItem.Attribute("ModuleIdentNumber"));
                foreach (var submoduleItem in Elements(moduleItem, "VirtualSubmoduleItem"))
                {
                    var submoduleId = ParseNumber((string)submoduleItem.Attribute("SubmoduleIdentNumber"));
                    foreach (var ioData in Elements(submoduleItem, "IOData"))
                    {
                        foreach (var input in Elements(ioData, "Input"))
                        {
                            vendorInfo.Input.Add(CreateModule(input, moduleId, submoduleId));
                        }
                        foreach (var output in Elements(ioData, "Output"))
                        {
                            vendorInfo.Output.Add(CreateModule(output, moduleId, submoduleId));
                        }
                    }
                }
            }
            return vendorInfo;
        }

        private static IEnumerable<XElement> Elements(XElement parent, string localName)
        {
            return parent.Descendants().Where(e => e.Name.LocalName == localName);
        }

        private static PNModule CreateModule(XElement data, uint moduleId, uint submoduleId)
        {
            // Only direct DataItem children count here. Example: Unsigned16 then Float32 gives
            // ByteLen 2 + 4 = 6 and takes the name from the Unsigned16 item's TextId; with no
            // DataItem the name is null and ByteLen is 0.
            var dataItems = data.Elements().Where(e => e.Name.LocalName == "DataItem").ToList();
            return new PNModule()
            {
                Name = (string)dataItems.FirstOrDefault()?.Attribute("TextId"),
                ModuleID = moduleId,
                SubModuleID = submoduleId,
                ByteLen = dataItems.Sum(item => SizeOf(item))
            };
        }

        /// <summary>
        /// Byte size of a DataItem by its DataType; strings take their Length.
        /// </summary>
        private static int SizeOf(XElement dataItem)
        {
            switch ((string)dataItem.Attribute("DataType"))
            {
                case "Unsigned8":
                case "Integer8":
                    return 1;
                case "Unsigned16":
                case "Integer16":
                    return 2;
                case "Unsigned32":
                case "Integer32":
                case "Float32":
                    return 4;
                case "Unsigned64":
                case "Integer64":
                case "Float64":
                    return 8;
                case "OctetString":
                case "VisibleString":
                    // A string item without a Length attribute throws here, since int.Parse gets
                    // null.
                    return int.Parse((string)dataItem.Attribute("Length"), CultureInfo.InvariantCulture);
                default:
                    // Unknown or missing types add nothing to ByteLen.
                    return 0;
            }
        }

        /// <summary>
        /// GSDML writes ident numbers in hex with a 0x prefix.
        /// </summary>
        private static uint ParseNumber(string text)
        {
            if (text == null) return 0;
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // Example: "0x0105" and "0X0105" both give 261, while "261" takes the decimal path
                // below to the same value.
                return uint.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return uint.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
