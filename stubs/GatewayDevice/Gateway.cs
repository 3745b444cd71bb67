// Stand-in for the gateway device: answers the program's UDP requests on 127.0.0.1.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace GatewayDevice
{
    /// <summary>
    /// "connect" gets "connectok"; "pn2et" + index (UInt16) + count (UInt16) + chunk gets
    /// "pn2etok", and the package's number and length are printed. Port 0 binds any free port.
    /// </summary>
    public class Gateway : IDisposable
    {
        private readonly Socket _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        private readonly TextWriter _output;

        public Gateway(int port, TextWriter output = null)
        {
            _output = TextWriter.Synchronized(output ?? Console.Out);
            _socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
            Port = ((IPEndPoint)_socket.LocalEndPoint).Port;
        }

        public int Port { get; }

        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: GatewayDevice PORT");
                return 2;
            }
            using var gateway = new Gateway(port);
            Console.CancelKeyPress += (sender, e) => gateway.Dispose();
            gateway.Run();
            return 0;
        }

        /// <summary>
        /// Runs the receive loop on a background thread.
        /// </summary>
        public void Start()
        {
            new Thread(Run) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Answers datagrams until the gateway is disposed.
        /// </summary>
        public void Run()
        {
            _output.WriteLine($"gateway listening on 127.0.0.1:{Port}");
            var buffer = new byte[65536];
            while (true)
            {
                EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = _socket.ReceiveFrom(buffer, ref sender);
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset)
                {
                    // Windows reports an earlier reply's ICMP port-unreachable here.
                    continue;
                }
                catch (Exception)
                {
                    return;
                }

                var text = Encoding.ASCII.GetString(buffer, 0, length);
                string reply = null;
                if (text.StartsWith("connect"))
                {
                    reply = "connectok";
                }
                else if (text.StartsWith("pn2et") && length >= 9)
                {
                    _output.WriteLine($"package {BitConverter.ToUInt16(buffer, 5) + 1}/{BitConverter.ToUInt16(buffer, 7)}, {length - 9} bytes");
                    reply = "pn2etok";
                }
                if (reply != null)
                {
                    _socket.SendTo(Encoding.ASCII.GetBytes(reply), sender);
                }
            }
        }

        public void Dispose()
        {
            _socket.Dispose();
        }
    }
}
