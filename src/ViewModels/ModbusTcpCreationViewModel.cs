/*
 * Prepares a new Modbus TCP entry whose values are taken from the last entry in the main list. On
 * save, it appends the entry, renumbers every entry's ModbusTcpIndex and sends a message under the
 * "ModbusTcpCreationDialog" token. OnViewLoaded must run before Save, because it sets both MainVM
 * and ModbusTcpEntity.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using PnToModbusConfigurationTool.Models.Observable;
using PnToModbusConfigurationTool.Models.POCO;
using PnToModbusConfigurationTool.Utils;
using System.Linq;

namespace PnToModbusConfigurationTool.ViewModels {
    public class ModbusTcpCreationViewModel : ViewModelBase {

        public virtual ModbusTcpInfo ModbusTcpEntity { get; set; }
        public virtual MainViewModel MainVM { get; set; }

        [Command]
        public void OnViewLoaded() {
            var parentViewModel = ((ISupportParentViewModel)this).ParentViewModel;
            MainVM = parentViewModel as MainViewModel;

            // With an empty list, the entry gets fixed defaults. Otherwise it copies the last
            // entry's port and timings, takes the next index (last index 2 gives 3) and uses the
            // last entry's address passed through IncrementIpAddress.
            var item=MainVM.ModbusTcpList.LastOrDefault();
            if (item == null) {
                ModbusTcpEntity = new ModbusTcpInfo() {
                    MasterSlave = 0,
                    ModbusTcpIndex = 0,
                    IPAddress = "192.168.0.100",
                    Port = 502,
                    ComResWaitTimerOut = 1000,
                    ComScanInterval = 10
                };
            }else {
                ModbusTcpEntity = new ModbusTcpInfo() {
                    MasterSlave = 0,
                    ModbusTcpIndex = (ushort)(item.ModbusTcpIndex+1),
                    IPAddress = item.IPAddress.IncrementIpAddress(),
                    Port = item.Port,
                    ComResWaitTimerOut = item.ComResWaitTimerOut,
                    ComScanInterval = item.ComScanInterval
                };
            }
        }
        [Command]
        public void Save() {
          MainVM.ModbusTcpList.Add(ModbusTcpEntity);
            //规范化区分值
            for (int i = 0; i < MainVM.ModbusTcpList.Count; ++i) {
                MainVM.ModbusTcpList[i].ModbusTcpIndex = (ushort)i;
            }
            Messenger.Default.Send(new ToViewMessage() { MsgId = -1}, "ModbusTcpCreationDialog");
        }
      
    }
}
