/*
 * Holds one port's settings for editing. The Display names label them in the UI, and
 * DeviceInfo.ToBytes writes them as 12 bytes: Number, then BaudRate as four bytes, then Format,
 * ComResWaitTimerOut and ComScanInterval as two bytes each.
 */
using DevExpress.Mvvm;
using System.ComponentModel.DataAnnotations;

namespace PnToModbusConfigurationTool.Models.Observable
{
    /// <summary>
    /// Settings of one of the six serial ports.
    /// </summary>
    public class ModbusParameterSettingLayout : BindableBase
    {
        [Display(Name = "编号")]
        public ushort Number { get => GetProperty(() => Number); set => SetProperty(() => Number, value); }
        [Display(Name = "波特率")]
        public uint BaudRate { get => GetProperty(() => BaudRate); set => SetProperty(() => BaudRate, value); }
        /// <summary>
        /// Format is an int but goes into two bytes of the payload, so only values from 0 to 65535
        /// are carried as set.
        /// </summary>
        [Display(Name = "格式")]
        public int Format { get => GetProperty(() => Format); set => SetProperty(() => Format, value); }
        [Display(Name = "响应等待超时")]
        public ushort ComResWaitTimerOut { get => GetProperty(() => ComResWaitTimerOut); set => SetProperty(() => ComResWaitTimerOut, value); }
        [Display(Name = "扫描间隔")]
        public ushort ComScanInterval { get => GetProperty(() => ComScanInterval); set => SetProperty(() => ComScanInterval, value); }
    }
}
