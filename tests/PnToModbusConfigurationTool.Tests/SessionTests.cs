/*
 * Covers MainViewModel's session and file handling. A "SaveEnviroment" message writes an autosave,
 * which is restored on load when LoadLastConfig is set. SaveConfig writes a user configuration
 * through a save dialog, and NewConfig resets every page. Menu commands send numbered window
 * messages. Fake message box and save dialog services record what is shown and supply the chosen
 * file, and state passes between view models only through stored files and preferences.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using PnToModbusConfigurationTool.AppContext;
using PnToModbusConfigurationTool.Models.Enums;
using PnToModbusConfigurationTool.Models.Observable;
using PnToModbusConfigurationTool.Models.POCO;
using PnToModbusConfigurationTool.ViewModels;
using System.Text.Json;
using Xunit;

namespace PnToModbusConfigurationTool.Tests
{
    public class SessionTests : TestBase
    {
        /// <summary>
        /// Records every message shown, so the tests can compare its Messages list.
        /// </summary>
        private readonly FakeMessageBoxService _messageBox = new FakeMessageBoxService();

        [Fact]
        public void TheLastSessionIsSavedAndRestoredForEachModbusType()
        {
            var preference = ServiceLocator.Ioc<ProgramPreferenceViewModel>();
            // LoadLastConfig decides whether the save message writes the session; the next test
            // shows that nothing is written when it is false.
            preference.LoadLastConfig = true;
            var first = CreateMainViewModel(_messageBox);
            Execute(first, "SwitchModbusTcpView");
            first.ModbusTcpList.Add(new ModbusTcpInfo { IPAddress = "192.168.0.7", Port = 502 });
            // The TCP row is added while TCP is current and the free-port rows after the switch,
            // so the session has to keep a separate row list per Modbus type.
            first.COMSlotSettings.Add(new COMSlotSetting { slot = 5, ModbusTcpIndex = 1 });
            Execute(first, "SwitchFreePortView");
            first.COMSlotSettings.Add(new COMSlotSetting { module = 0x0105, submodule = 0x0104, insize = 4, IsFixed = true, SelectedModule = PNModule.FixedModule });
            first.COMSlotSettings.Add(new COMSlotSetting { slot = 9 });
            first.ModbusParametersSettingGroup[2].BaudRate = 9600;
            first.TargetEndPoint.IPAddress = "127.0.0.1";
            first.TargetEndPoint.Port = 7000;

            // The save runs only on this message on the "MainView" token; first is kept alive
            // until after the send so that its registration still exists.
            Messenger.Default.Send(new ToViewModelMessage { Content = "SaveEnviroment" }, "MainView");
            GC.KeepAlive(first);
            var restored = CreateMainViewModel(_messageBox);
            // Restoring starts from OnViewLoaded and is awaited by polling until Tab2Content is
            // set.
            Execute(restored, "OnViewLoaded");
            WaitUntil(() => restored.Tab2Content != null);

            Assert.Equal(ModbusTypes.自由口, restored.ModbusType);
            Assert.Equal("自由口", restored.Tab2Header);
            // The restored COMSlotSettings is the very list stored under the current type in
            // RelationMappingDictionary, not a copy.
            Assert.Same(restored.RelationMappingDictionary[ModbusTypes.自由口], restored.COMSlotSettings);
            // Row order survives the round trip, with the fixed row still first at slot 0.
            Assert.Equal(new ushort[] { 0, 9 }, restored.COMSlotSettings.Select(r => r.slot));
            Assert.True(restored.COMSlotSettings[0].IsFixed);
            Assert.Equal((ushort)5, Assert.Single(restored.RelationMappingDictionary[ModbusTypes.ModbusTCP]).slot);
            Assert.Equal("192.168.0.7", Assert.Single(restored.ModbusTcpList).IPAddress);
            Assert.Equal((uint)9600, restored.ModbusParametersSettingGroup[2].BaudRate);
            Assert.Equal(("127.0.0.1", (int?)7000), (restored.TargetEndPoint.IPAddress, restored.TargetEndPoint.Port));
        }

        [Fact]
        public void WithoutLoadLastConfigNoSessionIsSaved()
        {
            ServiceLocator.Ioc<ProgramPreferenceViewModel>().LoadLastConfig = false;
            CreateMainViewModel(_messageBox);

            Messenger.Default.Send(new ToViewModelMessage { Content = "SaveEnviroment" }, "MainView");

            // autosave.json is looked up relative to the current directory.
            Assert.False(File.Exists("autosave.json"));
        }

        [Fact]
        public void SaveConfigRefusesWithoutImportElseWritesTheChosenFile()
        {
            var saveDialog = new FakeSaveFileDialogService();
            var mainVM = CreateMainViewModel(_messageBox, saveDialog);
            Execute(mainVM, "SwitchModbusRS485View");
            // With nothing imported SaveConfig cannot execute; calling it directly shows the
            // import prompt instead.
            Assert.False(CanExecute(mainVM, "SaveConfig"));

            mainVM.SaveConfig();
            Assert.Equal(new[] { "请先导入Profinet配置。" }, _messageBox.Messages);

            // A single output module is enough for the configuration to count as imported.
            mainVM.PnVendorInfo.Output.Add(new PNModule { Name = "DataItem_OUT10_b", ModuleID = 0x0301, ByteLen = 10 });
            mainVM.COMSlotSettings.Add(new COMSlotSetting { slot = 3 });
            var folder = Directory.CreateDirectory(Path.Combine(WorkDirectory, "saves")).FullName;
            saveDialog.File = new FileInfoWrapper(Path.Combine(folder, "config.json"));
            mainVM.SaveConfig();

            // The dialog is offered a default file name that starts with this prefix.
            Assert.StartsWith("P2M用户保存配置_", saveDialog.DefaultFileName);
            var saved = JsonSerializer.Deserialize<UserConfigurationSave>(File.ReadAllText(Path.Combine(folder, "config.json")));
            // All six Modbus parameter groups are saved, not only the edited ones.
            Assert.Equal(6, saved.ModbusParameterSettings.Count);
            Assert.Equal((ushort)3, Assert.Single(saved.COMSlotSettings).slot);
            Assert.Equal((uint)0x0301, Assert.Single(saved.PnVendorInfo.Output).ModuleID);
            // The folder of the chosen file becomes LastUserConfigSaveLocation in the stored
            // preferences.
            Assert.Equal(folder, ProgramPreferenceFactory.Open().LastUserConfigSaveLocation);
        }

        [Fact]
        public void NewConfigResetsTheSettingsAndThePages()
        {
            var mainVM = CreateMainViewModel(_messageBox);
            var import = CreatePage<ProfinetImportViewModel>(mainVM);
            Execute(mainVM, "SwitchModbusRS485View");
            import.UserSelectedFile = "device.xml";
            mainVM.PnVendorInfo.Input.Add(new PNModule { Name = "DataItem_IN8_a", ModuleID = 0x0201, ByteLen = 1 });
            mainVM.PnVendorInfo.Output.Add(new PNModule { Name = "DataItem_OUT10_b", ModuleID = 0x0301, ByteLen = 10 });
            var recombine = CreatePage<RecombineViewModel>(mainVM);
            Assert.True(recombine.IsUIEnabled);
            mainVM.ModbusParametersSettingGroup[0].BaudRate = 9600;
            mainVM.ModbusTcpList.Add(new ModbusTcpInfo());
            recombine.Slot = 4;
            // NewConfig cannot execute here, yet the direct call below still resets the main view
            // model, the import page and the mapping page.
            Assert.False(CanExecute(mainVM, "NewConfig"));

            mainVM.NewConfig();

            Assert.Empty(mainVM.PnVendorInfo.Output);
            // The edited baud rate goes back to 115200.
            Assert.Equal((uint)115200, mainVM.ModbusParametersSettingGroup[0].BaudRate);
            Assert.Empty(mainVM.ModbusTcpList);
            Assert.Equal(string.Empty, import.UserSelectedFile);
            Assert.Null(recombine.Slot);
            Assert.False(recombine.IsUIEnabled);

            // The mapping page shown before anything was imported.
            var unimported = CreateMainViewModel(_messageBox);
            Execute(unimported, "SwitchModbusRS485View");
            CreatePage<RecombineViewModel>(unimported);
            // NewConfig must also finish on a mapping page that was never enabled.
            unimported.NewConfig();
        }

        [Fact]
        public void MenuCommandsAndAboutSendTheirWindowMessages()
        {
            var mainVM = CreateMainViewModel(_messageBox);
            // ViewModelSource.Create builds the proxy that exposes AboutViewModel's methods as
            // commands, so Close can be run by name.
            var about = ViewModelSource.Create<AboutViewModel>();
            var ids = new List<string>();
            var recipient = new object();
            Messenger.Default.Register<ToViewMessage>(recipient, "MainWindow", m => ids.Add("MainWindow " + m.MsgId));
            Messenger.Default.Register<ToViewMessage>(recipient, "AboutWindow", m => ids.Add("AboutWindow " + m.MsgId));

            // Each command sends one message on the "MainWindow" token, and the ids arrive in
            // command order as 3, 4, 5 and -1.
            foreach (var command in new[] { "ShowAbout", "ShowPreferenceWindow", "ShowUpdateLogs", "ExitApplication" })
            {
                Execute(mainVM, command);
            }
            Execute(about, "Close");

            Assert.Equal(new[] { "MainWindow 3", "MainWindow 4", "MainWindow 5", "MainWindow -1", "AboutWindow -1" }, ids);
            Assert.Equal("1.0.0.0", about.Version);
            GC.KeepAlive(recipient);
        }
    }
}
