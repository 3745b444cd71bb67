/*
 * Exercises RecombineViewModel, the page that turns imported Profinet modules into rows of the
 * main view model's COMSlotSettings. Each test builds a MainViewModel with an 8-byte input module,
 * runs PatchFixedPNModule on the inputs, and adds a 10-byte output module. It then switches the
 * Modbus type by command and opens the page. Commands run by name against the page and the main
 * view model. A fake message box records every text shown and answers confirmation questions with
 * its Answer value.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.Xpf;
using PnToModbusConfigurationTool.Models.Observable;
using PnToModbusConfigurationTool.ViewModels;
using System.Runtime.CompilerServices;
using Xunit;

namespace PnToModbusConfigurationTool.Tests
{
    public class RecombineTests : TestBase
    {
        private readonly FakeMessageBoxService _messageBox = new FakeMessageBoxService();
        private readonly MainViewModel _mainVM;
        /// <summary>
        /// The second underscore-separated part of each name (IN8, OUT10) is what the page shows
        /// for the module.
        /// </summary>
        private readonly PNModule _input = new PNModule { Name = "DataItem_IN8_a", ModuleID = 0x0201, SubModuleID = 1, ByteLen = 8 };
        private readonly PNModule _output = new PNModule { Name = "DataItem_OUT10_b", ModuleID = 0x0301, SubModuleID = 2, ByteLen = 10 };

        public RecombineTests()
        {
            _mainVM = CreateMainViewModel(_messageBox);
            _mainVM.PnVendorInfo.Input.Add(_input);
            // Only the input list is patched, and it is patched before the output is added; the
            // popup test expects the input list to hold IN8 plus a CH1 entry with ID 0x0105.
            _mainVM.PatchFixedPNModule(_mainVM.PnVendorInfo.Input);
            _mainVM.PnVendorInfo.Output.Add(_output);
        }

        /// <summary>
        /// Switching the type swaps which list COMSlotSettings points to. A page created after the
        /// TCP switch therefore starts on that type's own rows, as the Single assert below shows.
        /// </summary>
        private RecombineViewModel LoadPage(string switchView = "SwitchModbusRS485View")
        {
            Execute(_mainVM, switchView);
            return CreatePage<RecombineViewModel>(_mainVM);
        }

        [Fact]
        public void AddMapsTheChosenModuleForSerialAndTcpTypes()
        {
            var page = LoadPage();
            Assert.True(page.IsUIEnabled);
            // Because input modules are present, the page enables itself and preselects the first
            // input.
            Assert.Same(_input, page.SelectedModule);
            page.Slot = 2;
            page.RegisterStartAddress = 40;
            page.RegisterLength = 4;
            page.COMPort = 3;
            page.COMPortTcp = 7;

            Execute(page, "Add");

            var serial = Assert.Single(_mainVM.COMSlotSettings);
            // Slot 2 with subslot 1; module and submodule come from the input module; insize 8
            // comes from ByteLen, with outsize 0; funcode 1. On the serial type comPort takes
            // COMPort 3 and ModbusTcpIndex stays 0, so COMPortTcp 7 is ignored.
            Assert.Equal(((ushort)2, (ushort)1, (ushort)0x0201, (ushort)1, (ushort)8, (ushort)0), (serial.slot, serial.subslot, serial.module, serial.submodule, serial.insize, serial.outsize));
            Assert.Equal(((ushort)40, (ushort)4, (ushort)1, (ushort)3, (ushort)0), (serial.start_address, serial.number, serial.funcode, serial.comPort, serial.ModbusTcpIndex));
            // Add clears Slot afterwards, and the count label reports one item.
            Assert.Null(page.Slot);
            Assert.Equal("1个项目", page.SlotSettingCount);

            page = LoadPage("SwitchModbusTcpView");
            // SlotType 1 followed by ParameterTypeChanged selects the output module, which is why
            // the row below has insize 0, outsize 10 and module 0x0301.
            page.SlotType = 1;
            Execute(page, "ParameterTypeChanged");
            page.COMPortTcp = 7;
            Execute(page, "Add");

            var tcp = Assert.Single(_mainVM.COMSlotSettings);
            // On TCP, COMPortTcp 7 fills both comPort and ModbusTcpIndex.
            Assert.Equal(((ushort)0, (ushort)10, (ushort)0x0301, (ushort)7, (ushort)7), (tcp.insize, tcp.outsize, tcp.module, tcp.comPort, tcp.ModbusTcpIndex));
            page.SelectedItems.Add(tcp);
            Execute(page, "Copy");
            Execute(page, "Paste");
            // The pasted copy is appended after the existing row and keeps the copied
            // ModbusTcpIndex.
            Assert.Equal((ushort)7, _mainVM.COMSlotSettings[1].ModbusTcpIndex);
        }

        [Fact]
        public void AddAndPasteStopAtOneHundred()
        {
            var page = LoadPage();
            // 99 Adds leave room for one row. The two-row paste adds one row, reaching 100, and
            // shows the limit message. The following Add is refused with the same message, which
            // gives the two identical entries asserted below.
            for (int i = 0; i < 99; i++)
            {
                Execute(page, "Add");
            }
            page.SelectedItems.Add(_mainVM.COMSlotSettings[0]);
            page.SelectedItems.Add(_mainVM.COMSlotSettings[1]);
            Execute(page, "Copy");

            Execute(page, "Paste");
            Execute(page, "Add");

            Assert.Equal(100, _mainVM.COMSlotSettings.Count);
            Assert.Equal(new[] { "最多只能添加100个。", "最多只能添加100个。" }, _messageBox.Messages);
        }

        [Fact]
        public void DeleteCopyPasteAndClearKeepTheFixedRow()
        {
            var page = LoadPage();
            // A hand-built row flagged IsFixed, added before the two Adds, so rows[0] is fixed and
            // rows[1] and rows[2] come from Add.
            var fixedRow = new COMSlotSetting { module = 0x0105, submodule = 0x0104, insize = 4, IsFixed = true };
            _mainVM.COMSlotSettings.Add(fixedRow);
            Execute(page, "Add");
            Execute(page, "Add");
            var rows = _mainVM.COMSlotSettings.ToList();

            page.SelectedItems.Add(fixedRow);
            // A fixed row in the selection disables Delete. Paste is unavailable here, and again
            // right after a paste.
            Assert.False(CanExecute(page, "Delete"));
            Assert.False(CanExecute(page, "Paste"));
            page.SelectedItems.Add(rows[1]);
            Execute(page, "Copy");
            Execute(page, "Paste");
            Assert.False(CanExecute(page, "Paste"));
            // The fixed row and rows[1] are pasted as two new rows after the three originals, in
            // selection order. They keep their module values but neither is the rows[1] instance.
            var pasted = _mainVM.COMSlotSettings.Skip(3).ToList();
            Assert.Equal(new[] { fixedRow.module, rows[1].module }, pasted.Select(r => r.module));
            Assert.DoesNotContain(rows[1], pasted);

            page.SelectedItems.Clear();
            page.SelectedItems.Add(rows[2]);
            Execute(page, "Delete");
            // Five rows minus rows[2] leaves 4, and the count label follows.
            Assert.Equal(4, _mainVM.COMSlotSettings.Count);
            Assert.Equal("4个项目", page.SlotSettingCount);

            // The confirmation answer decides ClearList. No leaves all 4 rows. Yes removes
            // everything except the original fixed row, including the pasted copy of it.
            _messageBox.Answer = MessageResult.No;
            Execute(page, "ClearList");
            Assert.Equal(4, _mainVM.COMSlotSettings.Count);
            _messageBox.Answer = MessageResult.Yes;
            Execute(page, "ClearList");
            Assert.Equal(new[] { fixedRow }, _mainVM.COMSlotSettings);
        }

        [Fact]
        public void ModuleTextAndPopupListUseTheNameSecondPart()
        {
            var page = LoadPage();
            var output = new COMSlotSetting { module = 0x0301, outsize = 10 };
            // 769 is 0x0301 in decimal, the ID of the output row. The handler replaces the module
            // column's text with the second name part of the matching output module, and leaves
            // other columns' text as passed in.
            var args = new ColumnDisplayTextArgs("module", output, "769");
            var other = new ColumnDisplayTextArgs("slot", output, "0");

            Execute(page, "CustomColumnDisplayText", args);
            Execute(page, "CustomColumnDisplayText", other);
            // With a first argument of 0, the edit popup lists the input modules, IN8 and CH1, and
            // selects the one whose ID is 0x0105.
            page.BindModuleRealtime(0, 0x0105);

            Assert.Equal("OUT10", args.DisplayText);
            Assert.Equal("0", other.DisplayText);
            Assert.Equal(new[] { "IN8", "CH1" }, page.EditingModuleList.Select(m => m.Name));
            Assert.Equal((uint)0x0105, page.EditingModuleItem.ModuleID);
            // Editing type 1 lists only the output module and selects it; switching back to 0
            // selects the first input entry.
            page.EditingSlotTypeIndex = 1;
            Execute(page, "EditingParameterTypeChanged");
            Assert.Equal("OUT10", Assert.Single(page.EditingModuleList).Name);
            Assert.Same(page.EditingModuleList[0], page.EditingModuleItem);
            page.EditingSlotTypeIndex = 0;
            Execute(page, "EditingParameterTypeChanged");
            Assert.Same(page.EditingModuleList[0], page.EditingModuleItem);
        }

        [Fact]
        public void InvokeSendAsksForAConnectionOrDataAndOpensTheConnectionTab()
        {
            var page = LoadPage();

            // With no connection page set, InvokeSend moves to tab 3. With a page that is not
            // ready, the tab stays at 2. Once the page is ready, it moves to tab 3 again. Across
            // the three calls, two messages are shown: one asking for a connection, then one
            // saying there is no data to send.
            Execute(page, "InvokeSend");
            Assert.Equal(3, _mainVM.CurrentTabIndex);
            _mainVM.CurrentTabIndex = 2;
            // The connection page's constructor needs WPF's Dispatcher; its readiness is all that
            // InvokeSend reads.
            var connection = (PnConnectionViewModel)RuntimeHelpers.GetUninitializedObject(typeof(PnConnectionViewModel));
            _mainVM.PageFourViewModel = connection;
            Execute(page, "InvokeSend");
            Assert.Equal(2, _mainVM.CurrentTabIndex);
            // All other fields of the uninitialized page keep their defaults, so only this flag
            // changes what InvokeSend sees.
            connection.IsParametersReady = true;
            Execute(page, "InvokeSend");

            Assert.Equal(3, _mainVM.CurrentTabIndex);
            Assert.Equal(new[] { "配置下发需要先连接设备。", "没有数据可下发。" }, _messageBox.Messages);
        }
    }
}
