/*
 * Keeps a list of connection endpoints where Add never repeats an IP and port pair and never adds
 * a second entry for a known IP. A new IP goes to the front, while a known IP with another port
 * has the port of its first entry overwritten in place. Add and Contains hide the base members
 * rather than override them, so calls made through an ObservableCollection or Collection reference
 * skip these checks.
 */
using PnToModbusConfigurationTool.Models.Observable;
using System.Collections.ObjectModel;

namespace PnToModbusConfigurationTool.Models.POCO
{
    public class ConnectionHistory : ObservableCollection<PnConnectionLayout>
    {

        public new void Add(PnConnectionLayout newItem)
        {
            if (!Contains(newItem))
            {
                TryUpdateSameIP(newItem);
            }
        }

        public new bool Contains(PnConnectionLayout comparingItem)
        {
            foreach (var socket in this)
            {
                if (socket.IPAddress == comparingItem.IPAddress && socket.Port == comparingItem.Port)
                {
                    return true;
                }
            }
            return false;
        }

        private void TryUpdateSameIP(PnConnectionLayout newItem)
        {
            foreach (var item in this)
            {
                if (item.IPAddress == newItem.IPAddress)
                {
                    if (item.Port != newItem.Port)
                    {
                        item.Port = newItem.Port;
                        return;
                    }
                }
            }
            // Only reached when no entry shares the IP, so the newest address sits at index 0.
            Insert(0, newItem);
        }
    }
}
