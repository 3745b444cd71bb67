/*
 * Shows the executing assembly's version in an About window, and its Close command sends a message
 * with MsgId -1 through the default messenger under the "AboutWindow" token.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using PnToModbusConfigurationTool.Models.POCO;
using System;
using System.Diagnostics;
using System.Reflection;

namespace PnToModbusConfigurationTool.ViewModels
{
    public class AboutViewModel 
    {

        public virtual string Version { get; set; }
        public AboutViewModel()
        {
            
            Assembly assembly = Assembly.GetExecutingAssembly();
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);

            string assemblyVersion = assembly.GetName().Version.ToString();
            string fileVersion = fileVersionInfo.FileVersion;

            Console.WriteLine("程序集版本号：" + assemblyVersion);
            Console.WriteLine("文件版本号：" + fileVersion);
            // Only the assembly version is shown; the file version is read just to be written to
            // the console.
            Version = assemblyVersion;
        }
        [Command]
        public void Close()
        {
            Messenger.Default.Send(new ToViewMessage { MsgId = -1 },"AboutWindow");
        }
    }
}
