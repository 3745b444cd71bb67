/*
 * Makes sure the parent main view model holds local network settings once the view loads, filling
 * in a default address, mask, gateway and port when none exist yet.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using PnToModbusConfigurationTool.Models.Enums;
using PnToModbusConfigurationTool.Models.POCO;
using System.Net;
using System.Net.WebSockets;
using System.Windows;
namespace PnToModbusConfigurationTool.ViewModels
{
    /// <summary>
    /// LocalIP
    /// </summary>
    public class LocalIPViewModel : ViewModelBase
    {
        public virtual MainViewModel MainVM { get; set; }

        public LocalIPViewModel()
        {
        }

        [Command]
        public void OnViewLoaded() 
        {
            // The parent is read here, at load, rather than in the constructor, because the view
            // assigns it after the view model is constructed.
            var parentVM = ((ISupportParentViewModel)this).ParentViewModel;
            this.MainVM = parentVM as MainViewModel;
            
            
            // Settings that already exist are kept, so loading the view again does not overwrite
            // values set earlier.
            if (MainVM.LocalIPLayout == null)
            {
                MainVM.LocalIPLayout = new LocalIPLayout()
                {
                    IPAddress = IPAddress.Parse("192.168.0.100"),
                    Mask = IPAddress.Parse("255.255.255.0"),
                    Gateway = IPAddress.Parse("192.168.0.200"),
                    Port = 1000,
                };
            }
        }
    }
}
