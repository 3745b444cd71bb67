/*
 * Maintains the Modbus TCP entry list that lives on the parent MainViewModel. It appends entries
 * derived from the last one, deletes entries, mirrors the grid's selection into each entry's
 * IsSelected flag and clears the list after confirmation. Create links the parent, and
 * OnViewLoaded reads it back, registers this instance as PageTwoAlternativeViewModel and creates
 * SelectedItems. Every command dereferences MainVM, so it needs that link in place. The multi-item
 * branch of Delete works from the IsSelected flags that OnSelectionChanged writes.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Grid;
using PnToModbusConfigurationTool.Models.Observable;
using PnToModbusConfigurationTool.Models.POCO;
using PnToModbusConfigurationTool.Utils;
using System.Collections.ObjectModel;

namespace PnToModbusConfigurationTool.ViewModels
{
    public class ModbusTcpListManageViewModel : ViewModelBase
    {
        /// <summary>
        /// ViewModelSource builds the POCO proxy so the virtual properties raise change
        /// notifications. SetParentViewModel makes the PreferParents lookup of MessageBoxService
        /// search the parent first.
        /// </summary>
        public static ModbusTcpListManageViewModel Create(MainViewModel parentViewModel)
        {
            var vm = ViewModelSource.Create(() => new ModbusTcpListManageViewModel());
            vm.MainVM = parentViewModel;
            vm.SetParentViewModel(parentViewModel);
            return vm;
        }

        protected IMessageBoxService MessageBoxService { get { return this.GetService<IMessageBoxService>(ServiceSearchMode.PreferParents); } }


        public virtual MainViewModel MainVM { get; set; }

        public virtual ObservableCollection<ModbusTcpInfo> SelectedItems { get; set; }

        public virtual ModbusTcpInfo CurrentItem { get; set; }

        [Command]
        public void OnViewLoaded()
        {
            var parent = (this as ISupportParentViewModel).ParentViewModel;
            MainVM = parent as MainViewModel;

            MainVM.PageTwoAlternativeViewModel = this;
            SelectedItems = new ObservableCollection<ModbusTcpInfo>();
        }

        [Command]
        public void AddEmptyItem()
        {
            // The limit is DeviceInfo.ModbusTcpCount; at that count nothing is added and only a
            // message is shown.
            if (MainVM.ModbusTcpList.Count >= DeviceInfo.ModbusTcpCount)
            {
                MessageBoxService.ShowMessage("最多只能添加50个。");
                return;
            }

            var lastObj = MainVM.ModbusTcpList.LastOrDefault();
            if (lastObj == null)
            {
                var item = new ModbusTcpInfo()
                {
                    MasterSlave = 0,
                    ModbusTcpIndex = 0,
                    IPAddress = "192.168.0.100",
                    Port = 502,
                    ComResWaitTimerOut = 1000,
                    ComScanInterval = 10,
                };

                MainVM.ModbusTcpList.Add(item);
                CurrentItem = item;
            }
            else
            {
                // A follow-on entry copies the port and timing values from the current last entry.
                // Its address comes from IncrementIpAddress applied to that entry's IPAddress.
                var item = new ModbusTcpInfo()
                {
                    MasterSlave = 0,
                    ModbusTcpIndex = (ushort)(lastObj.ModbusTcpIndex + 1),
                    IPAddress = lastObj.IPAddress.IncrementIpAddress(),
                    Port = lastObj.Port,
                    ComResWaitTimerOut = lastObj.ComResWaitTimerOut,
                    ComScanInterval = lastObj.ComScanInterval,
                };
                MainVM.ModbusTcpList.Add(item);
                CurrentItem = item;
            }

            // Renumbers by position so indices stay 0..Count-1 after deletions. For example, with
            // indices [0, 2] left after a delete, the new entry first gets 3 and the loop rewrites
            // the list to [0, 1, 2].
            for (int i = 0; i < MainVM.ModbusTcpList.Count; i++)
            {
                MainVM.ModbusTcpList[i].ModbusTcpIndex = (ushort)i;
            }
        }

        [Command]
        public void Delete(GridCellMenuInfo e)
        {
            // A non-null argument comes from a grid cell context menu and removes just that row,
            // without confirmation.
            if (e != null)
            {
                MainVM.ModbusTcpList.Remove(e.Row.Row as ModbusTcpInfo);
            }
            else
            {
                var selectedCount = MainVM.ModbusTcpList.Count(item => item.IsSelected == true);
                if (selectedCount > 0)
                {
                    // Confirmation is asked only for two or more selected entries; a single
                    // selected entry is removed at once.
                    if (selectedCount > 1)
                    {
                        var res = MessageBoxService.ShowMessage("删除后请自行检查数据映射的值.",
                                                                "确定是否要删除选择项?",
                                                                MessageButton.YesNo,
                                                                MessageIcon.Question);
                        if (res != MessageResult.Yes)
                        {
                            return;
                        }
                    }

                    // Walks from the end so each removal shifts only entries already visited.
                    for (int i = MainVM.ModbusTcpList.Count - 1; i >= 0; i--)
                    {
                        if (MainVM.ModbusTcpList[i].IsSelected == true)
                        {
                            MainVM.ModbusTcpList.Remove(MainVM.ModbusTcpList[i]);
                        }
                    }
                }
                else
                {
                    if (CurrentItem != null)
                    {
                        // The index is taken before removal so the entry that slides into that
                        // slot becomes current. When the removed entry was last, Count equals the
                        // index and CurrentItem is left as it was.
                        var index = MainVM.ModbusTcpList.IndexOf(CurrentItem);

                        MainVM.ModbusTcpList.Remove(CurrentItem);

                        if (MainVM.ModbusTcpList.Count > index)
                        {
                            CurrentItem = MainVM.ModbusTcpList[index];
                        }
                    }
                }
            }
        }

        [Command]
        public void OnSelectionChanged()
        {
            // SelectedItems stays null until OnViewLoaded. Each entry's flag becomes true exactly
            // when the grid's selection contains it, so entries deselected in the grid are cleared
            // too.
            if (SelectedItems != null)
            {
                foreach (var item in MainVM.ModbusTcpList)
                {
                    if (SelectedItems.Contains(item))
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                }
            }
        }

        [Command]
        public void ClearList()
        {
            var res = MessageBoxService.ShowMessage("确定是否要删除所有项目？",
                                                    "提示",
                                                    MessageButton.YesNo,
                                                    MessageIcon.Question);
            if (res == MessageResult.Yes)
            {
                MainVM.ModbusTcpList.Clear();
            }
        }

        /// <summary>
        /// By the DevExpress POCO naming convention this gates the ClearList command, disabling it
        /// when there is no parent, no list or an empty list.
        /// </summary>
        public bool CanClearList()
        {
            if (MainVM == null || MainVM.ModbusTcpList == null || MainVM.ModbusTcpList.Count == 0)
                return false;

            return true;
        }

        internal void CleanUp()
        {
        }
    }
}
