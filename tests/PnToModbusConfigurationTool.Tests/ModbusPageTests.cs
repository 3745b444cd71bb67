/*
 * Drives the Modbus pages through their commands, as the views would. Execute and CanExecute from
 * TestBase take a view model and a command name, and FakeMessageBoxService records each message
 * and returns whatever Answer is set to. The tests cover switching the Modbus type, the local IP
 * defaults, and the Modbus TCP page's add, delete, clear and creation-dialog commands. All of them
 * work on the lists that MainViewModel holds.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Grid;
using PnToModbusConfigurationTool.Models.Observable;
using PnToModbusConfigurationTool.Models.POCO;
using PnToModbusConfigurationTool.ViewModels;
using Xunit;

namespace PnToModbusConfigurationTool.Tests
{
    public class ModbusPageTests : TestBase
    {
        private readonly FakeMessageBoxService _messageBox = new FakeMessageBoxService();

        [Fact]
        public void EachModbusTypeKeepsItsOwnMappingListAndPage()
        {
            var mainVM = CreateMainViewModel(_messageBox);

            Execute(mainVM, "SwitchModbusRS485View");
            var serialList = mainVM.COMSlotSettings;
            var serialPage = mainVM.Tab2Content;
            // An item added under RS485 must not show up in the TCP list read next.
            serialList.Add(new COMSlotSetting { slot = 1 });
            Execute(mainVM, "SwitchModbusTcpView");
            var tcpList = mainVM.COMSlotSettings;
            Assert.Equal("Modbus TCP", mainVM.Tab2Header);
            Assert.IsAssignableFrom<ModbusTcpListManageViewModel>(mainVM.Tab2Content);
            // Free port also gets a ModbusParameterSettingViewModel, but its own instance, not the
            // RS485 page.
            Execute(mainVM, "SwitchFreePortView");
            Assert.IsAssignableFrom<ModbusParameterSettingViewModel>(mainVM.Tab2Content);
            Assert.NotSame(serialPage, mainVM.Tab2Content);
            Execute(mainVM, "SwitchModbusRS485View");

            Assert.IsAssignableFrom<ModbusParameterSettingViewModel>(serialPage);
            Assert.Same(serialPage, mainVM.Tab2Content);
            Assert.Same(serialList, mainVM.COMSlotSettings);
            Assert.Empty(tcpList);
            // The RS485, TCP and free-port mapping lists are three distinct collections.
            Assert.Equal(3, new[] { serialList, tcpList, mainVM.RelationMappingDictionary[Models.Enums.ModbusTypes.自由口] }.Distinct().Count());
        }

        [Fact]
        public void LocalIPDefaultsAreSetOnceAndKept()
        {
            var mainVM = CreateMainViewModel(_messageBox);
            var localIP = CreatePage<LocalIPViewModel>(mainVM);

            Assert.Equal("192.168.0.100", mainVM.LocalIPLayout.IPAddress.ToString());
            Assert.Equal((uint)1000, mainVM.LocalIPLayout.Port);
            Assert.Equal((uint)1, mainVM.LocalIPLayout.MasterSlave);
            // A changed port has to survive both a reload of the page and a new LocalIPViewModel:
            // the defaults are set only once.
            mainVM.LocalIPLayout.Port = 2000;
            Execute(localIP, "OnViewLoaded");
            CreatePage<LocalIPViewModel>(mainVM);
            Assert.Equal((uint)2000, mainVM.LocalIPLayout.Port);
        }

        private ModbusTcpListManageViewModel LoadTcpPage(MainViewModel mainVM)
        {
            Execute(mainVM, "SwitchModbusTcpView");
            var page = (ModbusTcpListManageViewModel)mainVM.Tab2Content;
            // OnViewLoaded runs as it would when the view loads, before any command is used.
            Execute(page, "OnViewLoaded");
            return page;
        }

        [Fact]
        public void AddTakesTheNextAddressUpToFifty()
        {
            var mainVM = CreateMainViewModel(_messageBox);
            var page = LoadTcpPage(mainVM);

            // The 51st add is refused with one message and leaves the 50 items and the current
            // item as they were.
            for (int i = 0; i < 51; i++)
            {
                Execute(page, "AddEmptyItem");
            }

            var list = mainVM.ModbusTcpList;
            Assert.Equal(50, list.Count);
            Assert.Equal(new[] { "最多只能添加50个。" }, _messageBox.Messages);
            Assert.Equal(("192.168.0.100", (ushort)502, (ushort)0), (list[0].IPAddress, list[0].Port, list[0].ModbusTcpIndex));
            Assert.Equal(("192.168.0.149", (ushort)49), (list[49].IPAddress, list[49].ModbusTcpIndex));
            Assert.Same(list[49], page.CurrentItem);
        }

        [Fact]
        public void DeleteRemovesTheMenuRowTheConfirmedSelectionOrTheCurrentRow()
        {
            var mainVM = CreateMainViewModel(_messageBox);
            var page = LoadTcpPage(mainVM);
            for (int i = 0; i < 6; i++)
            {
                Execute(page, "AddEmptyItem");
            }
            var list = mainVM.ModbusTcpList;
            var items = list.ToList();

            // Given the GridCellMenuInfo of a context-menu row, Delete removes that row.
            Execute(page, "Delete", new GridCellMenuInfo { Row = new RowData(items[5]) });
            Assert.DoesNotContain(items[5], list);

            page.SelectedItems.Add(items[1]);
            page.SelectedItems.Add(items[2]);
            // The page reads the selection in OnSelectionChanged, so that runs after SelectedItems
            // changes.
            Execute(page, "OnSelectionChanged");
            _messageBox.Answer = MessageResult.No;
            // With rows selected, Delete asks first: No keeps all five, Yes removes items[1] and
            // items[2].
            Execute(page, "Delete");
            Assert.Equal(5, list.Count);
            _messageBox.Answer = MessageResult.Yes;
            Execute(page, "Delete");
            Assert.Equal(new[] { items[0], items[3], items[4] }, list);

            page.SelectedItems.Clear();
            Execute(page, "OnSelectionChanged");
            // With no selection, Delete removes CurrentItem, and the current item moves to
            // items[4], the row that followed it.
            page.CurrentItem = items[3];
            Execute(page, "Delete");
            Assert.Equal(new[] { items[0], items[4] }, list);
            Assert.Same(items[4], page.CurrentItem);
        }

        [Fact]
        public void ClearEmptiesTheListOnlyAfterYes()
        {
            var mainVM = CreateMainViewModel(_messageBox);
            var page = LoadTcpPage(mainVM);
            // ClearList can't run on an empty list.
            Assert.False(CanExecute(page, "ClearList"));
            Execute(page, "AddEmptyItem");

            _messageBox.Answer = MessageResult.No;
            Execute(page, "ClearList");
            Assert.Single(mainVM.ModbusTcpList);
            _messageBox.Answer = MessageResult.Yes;
            Execute(page, "ClearList");
            Assert.Empty(mainVM.ModbusTcpList);
        }

        [Fact]
        public void CreationDialogProposesTheNextEntryAndSaveRenumbers()
        {
            var mainVM = CreateMainViewModel(_messageBox);
            var page = LoadTcpPage(mainVM);
            Execute(page, "AddEmptyItem");
            Execute(page, "AddEmptyItem");
            mainVM.ModbusTcpList[1].IPAddress = "10.0.0.255";
            mainVM.ModbusTcpList[1].Port = 503;
            mainVM.ModbusTcpList[1].ModbusTcpIndex = 7;
            int closed = 0;
            var recipient = new object();
            // Records the MsgId sent under the dialog's token. GC.KeepAlive below holds recipient
            // to the end, since the DevExpress messenger keeps recipients through weak references
            // by default.
            Messenger.Default.Register<ToViewMessage>(recipient, "ModbusTcpCreationDialog", m => closed = m.MsgId);

            var dialog = ViewModelSource.Create<ModbusTcpCreationViewModel>();
            dialog.SetParentViewModel(mainVM);
            Execute(dialog, "OnViewLoaded");

            Assert.Equal(("10.0.1.0", (ushort)503, (ushort)8), (dialog.ModbusTcpEntity.IPAddress, dialog.ModbusTcpEntity.Port, dialog.ModbusTcpEntity.ModbusTcpIndex));
            Execute(dialog, "Save");
            // Save appends the proposed entity itself and renumbers the whole list by position, so
            // the edited index 7 becomes 1 and the new 8 becomes 2. Saving also sends MsgId -1
            // under the dialog's token.
            Assert.Equal(new ushort[] { 0, 1, 2 }, mainVM.ModbusTcpList.Select(i => i.ModbusTcpIndex));
            Assert.Same(dialog.ModbusTcpEntity, mainVM.ModbusTcpList[2]);
            Assert.Equal(-1, closed);
            GC.KeepAlive(recipient);
        }
    }
}
