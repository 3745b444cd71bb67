/*
 * Drives the page that builds the slot-to-Modbus mapping entries held in MainVM.COMSlotSettings.
 * OnViewLoaded has to run first, because most other commands dereference MainVM. It takes the
 * parent MainViewModel, registers this instance as its PageThreeViewModel, and enables input only
 * when the vendor info has both input and output modules. Add turns the panel's nullable fields
 * into a new COMSlotSetting, filling in blanks first and clearing the panel afterwards. Copy,
 * Paste, Delete and ClearList edit the same list, and each change refreshes the count text.
 * BindModuleRealtime fills a separate module list for editing an existing entry.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using PnToModbusConfigurationTool.Dialog.dialogBoxView;
using PnToModbusConfigurationTool.Models.Enums;
using PnToModbusConfigurationTool.Models.Observable;
using PnToModbusConfigurationTool.Models.POCO;
using PnToModbusConfigurationTool.Utils;
using PnToModbusConfigurationTool.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace PnToModbusConfigurationTool.ViewModels
{
    public class RecombineViewModel : ViewModelBase
    {
        /// <summary>
        /// Looks in parent view models first, so a message box service registered higher up is
        /// found.
        /// </summary>
        protected IMessageBoxService MessageBoxService => GetService<IMessageBoxService>(ServiceSearchMode.PreferParents);
        protected IDispatcherService DispatcherService => GetService<IDispatcherService>();
        public virtual PNModule SelectedModule { get; set; }
        /// <summary>
        /// Nullable so the panel can be left blank; ProvideZeroForNullInput fills the blanks before
        /// Add casts them.
        /// </summary>
        public virtual ushort? Slot { get; set; }
        public virtual ushort? Subslot { get; set; }
        public virtual ushort? SlaveNodeAddress { get; set; }
        public virtual ushort? RegisterStartAddress { get; set; }
        public virtual ushort? RegisterLength { get; set; }
        /// <summary>
        /// Starts at 1, but CleanAddPanel sets it to null, and ProvideZeroForNullInput turns that
        /// back into 1 on the next Add.
        /// </summary>
        public virtual ushort? FunctionCode { get; set; } = 1;
        /// <summary>
        /// Serial port number, used when MainVM.ModbusType is 自由口 or ModbusRS485; it is reset to 1
        /// after each Add.
        /// </summary>
        public virtual ushort COMPort { get; set; }
        /// <summary>
        /// Port index for the other Modbus types; Add clamps negatives to 0, so -1 stores 0.
        /// </summary>
        public virtual int COMPortTcp { get; set; }
        /// <summary>
        /// In ParameterTypeChanged, 0 picks the input modules and 1 the output modules. In Add, any
        /// value other than 0 sets outsize instead of insize.
        /// </summary>
        public virtual int SlotType { get; set; }
        public virtual ushort DataHold { get; set; }
        public virtual ushort HighLowBit { get; set; }
        public virtual ushort DataChanges { get; set; }
        public virtual ushort ProhibitSending { get; set; }

        /// <summary>
        /// Holds the same collection as MainVM.PnVendorInfo.Input or Output, not a copy.
        /// </summary>
        public virtual ObservableCollection<PNModule> ImportedModules { get; set; }
        public virtual string SlotSettingCount { get; set; }

        /// <summary>
        /// 0 or 1, matching SlotType, for the module list used when editing an existing entry; set
        /// by BindModuleRealtime.
        /// </summary>
        public virtual int EditingSlotTypeIndex { get; set; }
        public virtual ObservableCollection<PNModule> EditingModuleList { get; set; }
        public virtual PNModule EditingModuleItem { get; set; }

        public virtual MainViewModel MainVM { get; set; }

        /// <summary>
        /// Counter touched only by the load and visibility handlers and by CleanUp. OnViewLoaded
        /// raises it up to 2 while the vendor info is incomplete, OnViewVisibleChanged raises it
        /// from 0 to 1, and CleanUp resets it to 0.
        /// </summary>
        private int _isShown;

        public virtual bool IsUIEnabled { get; set; }


        public virtual int ModbusIndex { get; set; }


        public virtual COMSlotSetting SelectedComSlotSetting { get; set; }

        /// <summary>
        /// Created in the constructor, so Copy, Delete and the enable checks start from an empty
        /// selection.
        /// </summary>
        public virtual ObservableCollection<COMSlotSetting> SelectedItems { get; set; }

        /// <summary>
        /// Null until Copy; a complete Paste sets it back to null, so one Copy allows one Paste.
        /// </summary>
        public virtual List<COMSlotSetting> CopiedItems { get; set; }

        public RecombineViewModel()
        {
            ModbusIndex = 0;
            SlotType = 0;
            COMPort = 1;
            SelectedItems = new ObservableCollection<COMSlotSetting>();
        }
        /// <summary>
        /// Needs a MainViewModel parent; otherwise MainVM is null and the registration on the next
        /// line throws. The module list is filled only when the vendor info has both input and
        /// output modules.
        /// </summary>
        [Command]
        public void OnViewLoaded()
        {
            var parentViewModel = ((ISupportParentViewModel)this).ParentViewModel;
            MainVM = parentViewModel as MainViewModel;
            MainVM.PageThreeViewModel = this;
            UpdateListCount();
            if (MainVM.PnVendorInfo != null && MainVM.PnVendorInfo.Input.Count > 0 && MainVM.PnVendorInfo.Output.Count > 0)
            {
                IsUIEnabled = true;
                ParameterTypeChanged();

            }
            else
            {
                IsUIEnabled = false;
                // Caps the counter at 2 across repeated loads.
                if (_isShown <= 1)
                {
                    _isShown++;
                }
            }
        }
        [Command]
        public void OnViewVisibleChanged()
        {
            // Ignores visibility changes that arrive before OnViewLoaded has set MainVM.
            if (MainVM == null) return;

            if (_isShown == 0)
            {
                _isShown++;
            }
        }

        /// <summary>
        /// Points ImportedModules at the vendor input or output list and preselects its first
        /// module, which is null when the list is empty. Other SlotType values change nothing.
        /// </summary>
        [Command]
        public void ParameterTypeChanged()
        {
            switch (SlotType)
            {
                case 0:
                    ImportedModules = MainVM.PnVendorInfo.Input;
                    SelectedModule = ImportedModules.FirstOrDefault();
                    break;
                case 1:
                    ImportedModules = MainVM.PnVendorInfo.Output;
                    SelectedModule = ImportedModules.FirstOrDefault();
                    break;
            }
        }

        [Command]
        public void EditingParameterTypeChanged()
        {

            // Rebuilds the editing list for the chosen type with moduleId 0, so the first module
            // is picked unless one has ModuleID 0.
            BindModuleRealtime(EditingSlotTypeIndex, 0);
        }

        /// <summary>
        /// For the "module" column, finds the module by ID in the input list when insize is above
        /// 0, or else in the output list when outsize is. It shows the part of the name after the
        /// first underscore, so "A_B_C" shows "B", and Split("_")[1] needs an underscore in the
        /// name. When both sizes are 0 or no module matches, the grid's own text stays.
        /// </summary>
        [Command]
        public void CustomColumnDisplayText(DevExpress.Mvvm.Xpf.ColumnDisplayTextArgs e)
        {
            if (e.FieldName == "module")
            {
                var boundItem = e.Item as COMSlotSetting;
                if (boundItem != null)
                {
                    if (boundItem.insize > 0)
                    {
                        var found = MainVM.PnVendorInfo.Input.FirstOrDefault(p => p.ModuleID == boundItem.module); 
                        if (found != null)
                        {
                            var text = found.Name;
                            e.DisplayText = text.Split("_")[1];
                        }
                        
                    }
                    else if(boundItem.outsize > 0)
                    {
                        var found = MainVM.PnVendorInfo.Output.FirstOrDefault(p => p.ModuleID == boundItem.module);
                        if (found != null)
                        {
                            var text = found.Name;
                            e.DisplayText = text.Split("_")[1];
                        }
                    }

                }
            }
        }
        [Command]
        public void ShowAddPanel()
        {

        }
        [Command]
        public void Add()
        {
            // Stops once the list holds DeviceInfo.MappingCount entries.
            if (MainVM.COMSlotSettings.Count == DeviceInfo.MappingCount)
            {
                MessageBoxService.ShowMessage("最多只能添加100个。");
                return;
            }

            // Must come before the casts below, since casting a null ushort? to ushort throws
            // InvalidOperationException.
            ProvideZeroForNullInput();

            COMSlotSetting cSlot = new COMSlotSetting();
            cSlot.slot = (ushort)Slot;
            cSlot.subslot = (ushort)Subslot;
            cSlot.module = (ushort)SelectedModule.ModuleID;
            cSlot.submodule = (ushort)SelectedModule.SubModuleID;
            // Only one of insize and outsize is set here. CustomColumnDisplayText checks which one
            // is above 0 to choose the module list it searches.
            if (SlotType == 0)
            {
                cSlot.insize = (ushort)SelectedModule.ByteLen;
            }
            else
            {
                cSlot.outsize = (ushort)SelectedModule.ByteLen;
            }
            cSlot.slave_Node_Address = (ushort)SlaveNodeAddress;
            cSlot.start_address = (ushort)RegisterStartAddress;
            cSlot.number = (ushort)RegisterLength;
            cSlot.funcode = (ushort)FunctionCode;
            cSlot.modbus_offset = 0;
            cSlot.modbus_sizeof = 0;
            // Serial types store the serial port. All other types store the clamped TCP index in
            // both comPort and ModbusTcpIndex.
            if (MainVM.ModbusType == ModbusTypes.自由口 || MainVM.ModbusType == ModbusTypes.ModbusRS485)
            {
                cSlot.comPort = COMPort;
            }
            else
            {
                cSlot.comPort = (ushort)(COMPortTcp < 0 ? 0 : COMPortTcp);
                cSlot.ModbusTcpIndex = (ushort)(COMPortTcp < 0 ? 0 : COMPortTcp);
            }

            cSlot.DataHold = DataHold;
            cSlot.HighLowBit = HighLowBit;
            cSlot.DataChanges = DataChanges;
            cSlot.ProhibitSending = ProhibitSending;

            // A new PNModule with four copied values, so the entry does not share the imported
            // module object.
            cSlot.SelectedModule = new PNModule
            {
                ByteLen = SelectedModule.ByteLen,
                ModuleID = SelectedModule.ModuleID,
                Name = SelectedModule.Name,
                SubModuleID = SelectedModule.SubModuleID,
            };

            MainVM.COMSlotSettings.Add(cSlot);
            UpdateListCount();
            // Resets the panel for the next entry; FunctionCode becomes null here.
            CleanAddPanel();
        }

        [Command]
        public void Delete()
        {
            // Walks the selection from last to first, removing each entry from
            // MainVM.COMSlotSettings by reference.
            for (int i = SelectedItems.Count - 1; i >= 0; i--)
            {
                MainVM.COMSlotSettings.Remove(SelectedItems[i]);
            }

            UpdateListCount();
        }

        public bool IsCopyEnabled()
        {
            return SelectedItems != null && SelectedItems.Count > 0;
        }
        public bool IsPasteEnabled()
        {
            return CopiedItems != null && CopiedItems.Count > 0;
        }

        [Command]
        public void Copy()
        {
            // Copies the list of selected references, so later selection changes leave it
            // unchanged; the entries themselves are shared.
            CopiedItems = new List<COMSlotSetting>(SelectedItems);
        }
        [Command]
        public void Paste()
        {
            // Each pasted entry is a new COMSlotSetting built from the copied members.
            // SelectedModule is shared with the source, and IsFixed is not among the copied
            // members.
            foreach (COMSlotSetting cSlot in CopiedItems)
            {
                // Checks before each add, so a paste can stop partway. Returning here skips the
                // clearing below, so CopiedItems stays filled.
                if (MainVM.COMSlotSettings.Count + 1 > DeviceInfo.MappingCount)
                {
                    MessageBoxService.ShowMessage("最多只能添加100个。");
                    UpdateListCount();
                    return;
                }
                MainVM.COMSlotSettings.Add(new COMSlotSetting
                {
                    comPort = cSlot.comPort,
                    DataChanges = cSlot.DataChanges,
                    DataHold = cSlot.DataHold,
                    funcode = cSlot.funcode,
                    HighLowBit = cSlot.HighLowBit,
                    insize = cSlot.insize,
                    modbus_offset = cSlot.modbus_offset,
                    modbus_sizeof = cSlot.modbus_sizeof,
                    module = cSlot.module,
                    number = cSlot.number,
                    outsize = cSlot.outsize,
                    ProhibitSending = cSlot.ProhibitSending,
                    SelectedModule = cSlot.SelectedModule,
                    slave_Node_Address = cSlot.slave_Node_Address,
                    slot = cSlot.slot,
                    start_address = cSlot.start_address,
                    submodule = cSlot.submodule,
                    subslot = cSlot.subslot,
                    ModbusTcpIndex = cSlot.ModbusTcpIndex

                });
            }
            CopiedItems.Clear();
            CopiedItems = null;
            UpdateListCount();
        }

        public bool CanPaste()
        {
            if (CopiedItems == null || CopiedItems.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Blocks deletion only when the single selected entry is fixed; a selection of several
        /// items passes even if it includes fixed entries.
        /// </summary>
        public bool CanDelete()
        {
            if (SelectedItems == null || SelectedItems.Count == 0)
            {
                return false;
            }
            if (SelectedItems.Count == 1 && SelectedItems[0].IsFixed)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// When the page-four view model reports its parameters ready, switches to tab index 3. If
        /// that view model does not exist yet, shows a message and switches anyway; otherwise it
        /// only shows a message.
        /// </summary>
        [Command]
        public void InvokeSend()
        {
            if (MainVM.PageFourViewModel != null)
            {
                if (MainVM.PageFourViewModel.IsParametersReady)
                {
                    MainVM.CurrentTabIndex = 3;
                }
                else
                {
                    MessageBoxService.ShowMessage("没有数据可下发。");
                }
            }
            else
            {
                MessageBoxService.ShowMessage("配置下发需要先连接设备。");
                MainVM.CurrentTabIndex = 3;
            }
        }

        [Command]
        public void ValidateRegisterLength(UIValidationArgs args)
        {

        }

        [Command]
        public void ClearList()
        {
            // Asks for confirmation; only a Yes clears all mapping items through MainVM and drops
            // the selected entry.
            var result = MessageBoxService.ShowMessage("确定删除所有配置吗？", "提示", MessageButton.YesNo, MessageIcon.Question);
            if (result == MessageResult.Yes)
            {
                MainVM.DeleteAllMappingItems();
                SelectedComSlotSetting = null;
                UpdateListCount();
            }
        }

        /// <summary>
        /// False before OnViewLoaded has set MainVM, and when the list is null or empty.
        /// </summary>
        public bool CanClearList()
        {
            if (MainVM == null) return false;

            if (MainVM.COMSlotSettings == null || MainVM.COMSlotSettings.Count == 0)
            {
                return false;
            }

            return true;
        }


        private void CleanAddPanel()
        {
            Slot = null;
            Subslot = null;
            // With an empty or missing module list, SelectedModule keeps its current value.
            if (ImportedModules?.Count > 0)
            {
                SelectedModule = ImportedModules[0];
            }
            SlaveNodeAddress = null;
            RegisterStartAddress = null;
            RegisterLength = null;
            FunctionCode = null;
            ModbusIndex = 0;
            COMPort = 1;
            COMPortTcp = 0;
        }

        /// <summary>
        /// Writes the count with a Chinese unit suffix, so 3 entries give "3个项目", and a null list
        /// shows 0. MainVM must already be set.
        /// </summary>
        private void UpdateListCount()
        {
            if (MainVM.COMSlotSettings == null)
            {
                SlotSettingCount = "0个项目";
                return;
            }

            SlotSettingCount = $"{MainVM.COMSlotSettings.Count}个项目";

        }

        /// <summary>
        /// Subslot and FunctionCode default to 1 and the other blank fields to 0; fields that
        /// already hold a value keep it.
        /// </summary>
        private void ProvideZeroForNullInput()
        {
            if (Slot == null) Slot = 0;
            if (Subslot == null) Subslot = 1;
            if (SlaveNodeAddress == null) SlaveNodeAddress = 0;
            if (RegisterStartAddress == null) RegisterStartAddress = 0;
            if (RegisterLength == null) RegisterLength = 0;
            if (FunctionCode == null) FunctionCode = 1;
        }

        /// <summary>
        /// Resets the panel, the count and the selection. Unlike OnViewLoaded, incomplete vendor
        /// info sets the counter back to 0 rather than raising it.
        /// </summary>
        public void CleanUp()
        {
            CleanAddPanel();
            UpdateListCount();
            if (MainVM.PnVendorInfo != null && MainVM.PnVendorInfo.Input.Count > 0 && MainVM.PnVendorInfo.Output.Count > 0)
            {
                IsUIEnabled = true;
                ParameterTypeChanged();
            }
            else
            {
                IsUIEnabled = false;
                _isShown = 0;
            }
            SelectedComSlotSetting = null;
        }



        /// <summary>
        /// Builds fresh PNModule copies whose Name is the part after the first underscore, so the
        /// editing list never alters the vendor modules. The copy whose ModuleID equals moduleId is
        /// selected, the last one if several match. With no match the first copy is selected, or
        /// null for an empty list. Example: input IDs 3 and 5 with moduleId 5 select the second
        /// copy. Other slotType values leave the list and the index as they are.
        /// </summary>
        public void BindModuleRealtime(int slotType, int moduleId)
        {
            switch (slotType)
            {
                case 0:
                    EditingSlotTypeIndex = 0;
                    EditingModuleItem = null;
                    EditingModuleList = new();
                    foreach (var item in MainVM.PnVendorInfo.Input)
                    {
                        var realtime = new PNModule
                        {
                            ByteLen = item.ByteLen,
                            ModuleID = item.ModuleID,
                            SubModuleID = item.SubModuleID,
                            Name = item.Name.Split("_")[1]

                        };
                        EditingModuleList.Add(realtime);
                        if (moduleId == item.ModuleID)
                        {
                            EditingModuleItem = realtime;
                        }
                    }
                    break;
                case 1:
                    EditingSlotTypeIndex = 1;
                    EditingModuleItem = null;
                    EditingModuleList = new();
                    foreach (var item in MainVM.PnVendorInfo.Output)
                    {

                        var realtime = new PNModule
                        {
                            ByteLen = item.ByteLen,
                            ModuleID = item.ModuleID,
                            SubModuleID = item.SubModuleID,
                            Name = item.Name.Split("_")[1]
                        };

                        EditingModuleList.Add(realtime);
                        if (moduleId == item.ModuleID)
                        {
                            EditingModuleItem = realtime;
                        }
                    }
                    break;

            }
            if (EditingModuleItem == null)
            {
                EditingModuleItem = EditingModuleList.FirstOrDefault();
            }

        }
    }
}
