/*
 * Holds program preferences as a DevExpress POCO view model persisted through
 * ProgramPreferenceFactory. OnViewLoaded loads the stored values into this instance,
 * LoadLastConfig and ShowDebug save as soon as they change, and OK saves everything. OK and Close
 * both send MsgId -1 under the "PreferenceWindow" token. PnConnectionViewModel reads ShowDebug
 * through the service locator to choose between hex dumps and length-only log lines.
 */
using System.ComponentModel.DataAnnotations;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using PnToModbusConfigurationTool.AppContext;
using PnToModbusConfigurationTool.Models.Observable;
using PnToModbusConfigurationTool.Models.POCO;

namespace PnToModbusConfigurationTool.ViewModels
{
    [POCOViewModel]
    public class ProgramPreferenceViewModel
    {
        public virtual bool LoadLastConfig { get; set; } = true;
        public virtual string LastOpenProfinetFileLocation { get; set; }
        public virtual string LastUserConfigSaveLocation { get; set; }
        public virtual string LastUserConfigOpenLocation { get; set; }
        /// <summary>
        /// 默认连接的IP和端口信息
        /// </summary>
        public virtual PnConnectionLayout DefaultConnection { get; set; }
        /// <summary>
        /// 是否显示发送的数据
        /// </summary>
        public virtual bool ShowDebug { get; set; }

        public ProgramPreferenceViewModel()
        {
            DefaultConnection = new PnConnectionLayout();
        }

        public void OnLoadLastConfigChanged()
        {
            ProgramPreferenceFactory.SaveOrUpdate(this);
        }
        public void OnShowDebugChanged()
        {
            ProgramPreferenceFactory.SaveOrUpdate(this);
        }

        [Command]
        public void OnViewLoaded()
        {
            var opt = ProgramPreferenceFactory.CreateOrOpen();
            ProgramPreferenceFactory.CopyToViewModel(this, opt);
        }

        [Command]
        public void OK()
        {
            ProgramPreferenceFactory.SaveOrUpdate(this);
            Messenger.Default.Send(new ToViewMessage { MsgId = -1 }, "PreferenceWindow");
        }

        [Command]
        public void Close()
        {
            // Closing without saving drops edits to the other properties, but LoadLastConfig and
            // ShowDebug were already saved when they changed.
            Messenger.Default.Send(new ToViewMessage { MsgId = -1 }, "PreferenceWindow");
        }
    }
}
