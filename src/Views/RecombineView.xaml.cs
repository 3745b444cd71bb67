/*
 * Code-behind for a grid of slot settings, with an add panel docked on the right and a popup
 * editor for choosing a row's module. The panel's hidden state lives in showHideAddPanelFlag (1
 * hidden, 0 shown). It is restored from saved program preferences on load and written back each
 * time the toggle button flips it. When the popup opens, it asks the view model to load module
 * choices for the selected row's slot type. When it closes, the chosen module's IDs and byte
 * length are copied back into that row. Some columns cannot be edited for fixed rows in one Modbus
 * mode.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Immutable;
using System.Data.Common;
using System.IO.Pipes;
using System.Linq.Expressions;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using NLog;
using AppContext = PnToModbusConfigurationTool.AppContext;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using CheckBox = System.Windows.Controls.CheckBox;
using DataObject = System.Windows.DataObject;
using Environment = System.Environment;
using MessageBox = System.Windows.MessageBox;
using PnToModbusConfigurationTool.Models.Enums;
using PnToModbusConfigurationTool.Models.POCO;
using PnToModbusConfigurationTool.Models.Observable;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.LayoutControl;
using PnToModbusConfigurationTool.ViewModels;
namespace PnToModbusConfigurationTool.Views
{
    public partial class RecombineView
    {
        /// <summary>
        /// 1 means the add panel is hidden and 0 means it is shown; each handler that hides or
        /// shows the panel sets this to match, so the toggle knows which way to switch next.
        /// </summary>
        private int showHideAddPanelFlag = 0;
        /// <summary>
        /// Width reapplied each time the toggle shows the panel again.
        /// </summary>
        private GridLength DefaultItemWidth = new GridLength(450);

        public RecombineView()
        {
            InitializeComponent();
            Loaded += RecombineView_Loaded;


        }

        private void RecombineView_Loaded(object sender, RoutedEventArgs e)
        {
            var save =  AppContext.ProgramPreferenceFactory.Open();
            if(save != null) {
                // Any saved value other than false marks the panel as hidden, so in that case it
                // starts hidden on the right.
                showHideAddPanelFlag = save.HideNewPanel != false ? 1 : 0;
                if(showHideAddPanelFlag == 1) {
                    DockLayoutManager1.DockController.Hide(AddPanel, System.Windows.Controls.Dock.Right);
                }
            }
        }

        private void GridControl_CustomColumnDisplayText(object sender, DevExpress.Xpf.Grid.CustomColumnDisplayTextEventArgs e)
        {
            if (e.Column.Header.ToString() == "Module ID")
            {
            }
        }
        public void OnAddRowCell(object sender, RoutedEventArgs e) // 处理行右键"Add Row"点击事件
        {
            // Showing the panel from the row menu resets the flag so the next toggle click hides
            // it; this path does not write the preference.
            showHideAddPanelFlag = 0;
            DockLayoutManager1.DockController.Restore(AddPanel);
            DockLayoutManager1.DockController.Activate(AddPanel);
            DockLayoutManager1.DockController.Dock(AddPanel);
        }

        public void OnAddRow(object sender, ItemClickEventArgs e)
        {
            showHideAddPanelFlag = 0;
            DockLayoutManager1.DockController.Restore(AddPanel);
            DockLayoutManager1.DockController.Activate(AddPanel);
            DockLayoutManager1.DockController.Dock(AddPanel);
        }

        private void btnShowHideAddPanel_ItemClick(object sender, ItemClickEventArgs e) // 处理随时隐藏或打开AddPanel
        {


            // The flag and the panel are flipped together, then the new state is saved so the next
            // load starts the same way.
            if (showHideAddPanelFlag == 0)
            {
                showHideAddPanelFlag = 1;
                DockLayoutManager1.DockController.Hide(AddPanel, System.Windows.Controls.Dock.Right);

            }
            else
            {
                showHideAddPanelFlag = 0;
                DockLayoutManager1.DockController.Restore(AddPanel);
                DockLayoutManager1.DockController.Activate(AddPanel);
                DockLayoutManager1.DockController.Dock(AddPanel);
                AddPanel.ItemWidth = DefaultItemWidth;
            }
            // If Open returns null, the toggled state is not saved.
            var save = AppContext.ProgramPreferenceFactory.Open();
            if(save != null) {
                save.HideNewPanel = showHideAddPanelFlag == 1;
                AppContext.ProgramPreferenceFactory.Update(save);
            }
        }

        private void GridControl_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {

        }
        
        private void PART_Editor_PopupClosed(object sender, DevExpress.Xpf.Editors.ClosePopupEventArgs e)
        {
        }


        private void PART_Editor_PopupOpening(object sender, DevExpress.Xpf.Editors.OpenPopupEventArgs e)
        {
            var vm = this.DataContext as RecombineViewModel;
            var data = vm.SelectedComSlotSetting;
            // Fixed rows keep their module, so the popup is cancelled before any choices are
            // loaded.
            if(data.IsFixed) {
                e.Cancel = true;
                return;
            }
            // 1 stands for output and 0 for input. A row with outsize above zero gives 1;
            // otherwise insize above zero gives 0; a row with both at zero keeps 1. For example,
            // insize 4 with outsize 0 gives 0.
            int slotType = 1; 
            if(data.outsize > 0){ slotType = 1; }
            else if(data.insize > 0){ slotType = 0; }
            vm.BindModuleRealtime(slotType, Convert.ToInt32(data.module));
        }

        private void PART_Editor_PopupClosing(object sender, DevExpress.Xpf.Editors.ClosingPopupEventArgs e)
        {
            var vm = this.DataContext as RecombineViewModel;
            var data = vm.SelectedComSlotSetting;
            // The chosen module's IDs are written to the selected row. ByteLen goes into insize or
            // outsize according to the chosen slot type, and the other size is set to zero so only
            // one direction is filled.
            data.module = Convert.ToUInt16(vm.EditingModuleItem.ModuleID);
            data.submodule = Convert.ToUInt16(vm.EditingModuleItem.SubModuleID);
            if (vm.EditingSlotTypeIndex == 0)
            {
                data.insize = (ushort)vm.EditingModuleItem.ByteLen;
                data.outsize = 0;
            }
            else
            {
                data.insize = 0;
                data.outsize = (ushort)vm.EditingModuleItem.ByteLen;
            }
        }

        private void TableView_ShowingEditor(object sender, DevExpress.Xpf.Grid.ShowingEditorEventArgs e)
        {
            var vm = (this.DataContext as RecombineViewModel).MainVM;
            var rowdata = e.Row as COMSlotSetting;
            // The address, function code and module columns are locked only for fixed rows, and
            // only when the main Modbus type is 自由口; all other columns and modes stay editable.
            if (e.Column.FieldName == "slave_Node_Address" || e.Column.FieldName == "start_address" || e.Column.FieldName == "funcode" || e.Column.FieldName == "module")
            {
                if (rowdata.IsFixed && vm.ModbusType == ModbusTypes.自由口)
                {
                    e.Cancel = true;
                }
            }
        }
    }
}
