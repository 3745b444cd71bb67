// Replacement for the Netly UDP client: the remote end point that Netly.UdpClient.Open takes.
using System.Net;

namespace Netly.Core
{
    /// <summary>
    /// An IP address and a port. The address must be a literal IPv4 or IPv6 address; anything
    /// else throws FormatException, and a port outside 0-65535 throws ArgumentOutOfRangeException.
    /// </summary>
    public class Host
    {
        public Host(string ip, int port)
            : this(IPAddress.Parse(ip), port)
        {
        }

        public Host(IPAddress address, int port)
        {
            EndPoint = new IPEndPoint(address, port);
        }

        public IPEndPoint EndPoint { get; }

        public IPAddress Address => EndPoint.Address;

        public int Port => EndPoint.Port;

        public override string ToString()
        {
            return EndPoint.ToString();
        }
    }
}
