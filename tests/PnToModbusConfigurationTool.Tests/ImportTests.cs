/*
 * Checks how a GSDML file becomes MainViewModel's module lists. Each test gets a MainViewModel and
 * a ProfinetImportViewModel page from TestBase, writes the Gsdml text to a file in the working
 * directory and calls Import with its name. A failed import has to show one message and keep what
 * the previous import set. PatchFixedPNModule has to leave exactly one PNModule.FixedModule at the
 * end of an input list.
 */
using PnToModbusConfigurationTool.Models.Observable;
using PnToModbusConfigurationTool.ViewModels;
using Xunit;

namespace PnToModbusConfigurationTool.Tests
{
    public class ImportTests : TestBase
    {
        /// <summary>
        /// One module 0x00000201 with one submodule 0x0001: its five input items make one input
        /// module, and its one 10-byte string makes one output module.
        /// </summary>
        private const string Gsdml = @"<?xml version=""1.0""?>
<ISO15745Profile xmlns=""http://www.profibus.com/GSDML/2003/11/DeviceProfile"">
  <ProfileBody><ApplicationProcess><ModuleList>
    <ModuleItem ID=""M2"" ModuleIdentNumber=""0x00000201"">
      <VirtualSubmoduleList><VirtualSubmoduleItem ID=""S2"" SubmoduleIdentNumber=""0x0001"">
        <IOData>
          <Input><DataItem DataType=""Unsigned8"" TextId=""DataItem_IN8_a""/><DataItem DataType=""Integer16"" TextId=""x""/>
            <DataItem DataType=""Float32"" TextId=""y""/><DataItem DataType=""Float64"" TextId=""z""/>
            <DataItem DataType=""OctetString"" Length=""6"" TextId=""w""/></Input>
          <Output><DataItem DataType=""VisibleString"" Length=""10"" TextId=""DataItem_OUT10_b""/></Output>
        </IOData>
      </VirtualSubmoduleItem></VirtualSubmoduleList>
    </ModuleItem>
  </ModuleList></ApplicationProcess></ProfileBody>
</ISO15745Profile>";

        [Fact]
        public void ImportedModulesGoToMainViewModelWithOneFixedModule()
        {
            var mainVM = CreateMainViewModel(new FakeMessageBoxService());
            var page = CreatePage<ProfinetImportViewModel>(mainVM);
            File.WriteAllText("device.xml", Gsdml);

            Assert.True(page.Import("device.xml"));

            Assert.Equal("device.xml", page.UserSelectedFile);
            Assert.Same(page, mainVM.PageOneViewModel);
            var input = mainVM.PnVendorInfo.Input;
            Assert.Equal(2, input.Count);
            // Unsigned8 + Integer16 + Float32 + Float64 + OctetString of 6.
            Assert.Equal(("DataItem_IN8_a", 1 + 2 + 4 + 8 + 6), (input[0].Name, input[0].ByteLen));
            // The fixed module is appended after the imported input, while the output list gets
            // none.
            Assert.Same(PNModule.FixedModule, input[1]);
            var output = Assert.Single(mainVM.PnVendorInfo.Output);
            Assert.Equal((0x0201u, 0x0001u, 10), (output.ModuleID, output.SubModuleID, output.ByteLen));
        }

        [Fact]
        public void TextThatIsNotXmlIsRefusedWithAMessage()
        {
            var messageBox = new FakeMessageBoxService();
            var mainVM = CreateMainViewModel(messageBox);
            var page = CreatePage<ProfinetImportViewModel>(mainVM);
            File.WriteAllText("device.xml", Gsdml);
            page.Import("device.xml");
            File.WriteAllText("broken.xml", "not a GSDML file");

            Assert.False(page.Import("broken.xml"));
            // A missing file is refused with the same message as text that isn't XML, so two equal
            // messages are recorded.
            Assert.False(page.Import("missing.xml"));

            Assert.Equal(new[] { "读取文件格式错误。", "读取文件格式错误。" }, messageBox.Messages);
            // Both failures leave the earlier import in place: the selected file and the two input
            // modules.
            Assert.Equal("device.xml", page.UserSelectedFile);
            Assert.Equal(2, mainVM.PnVendorInfo.Input.Count);
        }

        [Fact]
        public void PatchingLeavesExactlyOneFixedModule()
        {
            var mainVM = CreateMainViewModel(new FakeMessageBoxService());
            var twoFixed = new List<PNModule>
            {
                new PNModule { Name = "CH1", ModuleID = 0x0105, SubModuleID = 0x0104, ByteLen = 4 },
                new PNModule { Name = "DataItem_IN8_a", ModuleID = 0x0201, ByteLen = 1 },
                new PNModule { Name = "DataItem_CH1_status_dword_inputdata_0_Name", ModuleID = 0x0105, SubModuleID = 0x0104, ByteLen = 4 }
            };
            // This module differs from the first entry of twoFixed only in ByteLen 8, and it is
            // kept rather than taken for the fixed one.
            var noneFixed = new List<PNModule> { new PNModule { Name = "CH1", ModuleID = 0x0105, SubModuleID = 0x0104, ByteLen = 8 } };

            mainVM.PatchFixedPNModule(twoFixed);
            mainVM.PatchFixedPNModule(noneFixed);

            // Both 4-byte modules with IDs 0x0105/0x0104 are removed whatever their names, and a
            // single FixedModule is appended at the end. The lists are changed in place.
            Assert.Equal(new[] { "DataItem_IN8_a", PNModule.FixedModule.Name }, twoFixed.Select(m => m.Name));
            Assert.Equal(2, noneFixed.Count);
            Assert.Same(PNModule.FixedModule, noneFixed[1]);
        }
    }
}
