/*
 * Describes local network settings for a DevExpress layout form. Each Display attribute puts its
 * property in the "Local IP" group with a Chinese caption, and each LayoutControlEditor names the
 * editor template to use. LocalIPInfo carries the same five values as uint fields, and the
 * master/slave value starts at 1 in both.
 */
using DevExpress.Mvvm.DataAnnotations;
using System.ComponentModel.DataAnnotations;
using System.Net;

namespace PnToModbusConfigurationTool.Models.POCO
{
    public class LocalIPLayout
    {
        [Display(GroupName = "Local IP", Name = "IP地址")]
        [LayoutControlEditor(TemplateKey = "NormalTextEdit")]
        public IPAddress IPAddress { get; set; }

        [Display(GroupName = "Local IP", Name = "子网掩码")]
        [LayoutControlEditor(TemplateKey = "NormalTextEdit")]
        public IPAddress Mask { get; set; }

        [Display(GroupName = "Local IP", Name = "网关")]
        [LayoutControlEditor(TemplateKey = "NormalTextEdit")]
        public IPAddress Gateway { get; set; }

        [Display(GroupName = "Local IP", Name = "端口")]
        [LayoutControlEditor(TemplateKey = "NormalTextEdit")]
        public uint Port { get; set; }

        [Display(GroupName = "Local IP", Name = "主从")]
        [LayoutControlEditor(TemplateKey = "MasterSlaveEdit")]
        public uint MasterSlave { get; set; } = 1;

    }
}
