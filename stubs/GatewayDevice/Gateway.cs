// Stand-in for the gateway device: the UDP side of the PROFINET-to-Modbus gateway.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace GatewayDevice
{
    /// <summary>
    /// One "pn2et" package as the gateway received it: Index is 0-based, Length is the chunk's.
    /// </summary>
    public record PackageInfo(int Index, int Count, int Length);

    /// <summary>
    /// Listens for UDP on 127.0.0.1 and answers each datagram from its sender:
    /// - "connect..." gets "connectok";
    /// - "pn2et" + package index (UInt16 LE) + package count (UInt16 LE) + chunk gets "pn2etok"
    ///   and prints e.g. "package 1/5, 1024 bytes"; a "pn2et" datagram too short to hold index
    ///   and count gets "pn2etfail";
    /// - anything else is printed and gets no reply.
    /// The socket is bound in the constructor (port 0 binds any free port, see Port). Run blocks
    /// until its token is cancelled or the gateway is stopped; Start runs it on a background
    /// thread and Stop (or Dispose) ends it.
    /// </summary>
    public class Gateway : IDisposable
    {
        public static readonly byte[] ConnectCommand = Encoding.ASCII.GetBytes("connect");
        public static readonly byte[] PackageCommand = Encoding.ASCII.GetBytes("pn2et");
        public static readonly byte[] ConnectReply = Encoding.ASCII.GetBytes("connectok");
        public static readonly byte[] PackageReply = Encoding.ASCII.GetBytes("pn2etok");
        public static readonly byte[] PackageFailReply = Encoding.ASCII.GetBytes("pn2etfail");

        private const int HeaderLength = 5 + 2 + 2;

        private readonly Socket _socket;
        private readonly TextWriter _output;
        private readonly object _sync = new object();
        private readonly List<PackageInfo> _packages = new List<PackageInfo>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private Thread _thread;
        private int _connectCount;
        private bool _disposed;

        /// <summary>
        /// Binds 127.0.0.1:port; output gets the printed lines (the console when null).
        /// </summary>
        public Gateway(int port, TextWriter output = null)
        {
            _output = TextWriter.Synchronized(output ?? Console.Out);
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                _socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
            }
            catch
            {
                _socket.Dispose();
                throw;
            }
            Port = ((IPEndPoint)_socket.LocalEndPoint).Port;
        }

        /// <summary>
        /// The bound port, also when the constructor was given 0.
        /// </summary>
        public int Port { get; }

        /// <summary>
        /// How many "connect" requests were answered.
        /// </summary>
        public int ConnectCount
        {
            get { lock (_sync) { return _connectCount; } }
        }

        /// <summary>
        /// The "pn2et" packages answered with "pn2etok", in arrival order.
        /// </summary>
        public IReadOnlyList<PackageInfo> Packages
        {
            get { lock (_sync) { return _packages.ToArray(); } }
        }

        /// <summary>
        /// Runs Run on a background thread.
        /// </summary>
        public void Start()
        {
            lock (_sync)
            {
                if (_thread != null) throw new InvalidOperationException("The gateway is already started.");

                _thread = new Thread(() => Run(CancellationToken.None))
                {
                    IsBackground = true,
                    Name = "Gateway " + Port,
                };
                _thread.Start();
            }
        }

        /// <summary>
        /// Ends Run (and waits for the thread that Start made) and releases the socket.
        /// </summary>
        public void Stop()
        {
            Thread thread;
            lock (_sync)
            {
                if (_disposed) return;
                _disposed = true;
                thread = _thread;
            }

            _stop.Cancel();
            _socket.Dispose();
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Answers datagrams until the token is cancelled or Stop is called. A gateway runs once.
        /// </summary>
        public void Run(CancellationToken token)
        {
            using var linked = CancellationTokenSource.CreateLinkedTokenSource(token, _stop.Token);
            // Blocking receives wake when the socket goes away.
            using var registration = linked.Token.Register(() => _socket.Dispose());

            _output.WriteLine($"gateway listening on 127.0.0.1:{Port}");
            var buffer = new byte[65536];
            while (!linked.IsCancellationRequested)
            {
                EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = _socket.ReceiveFrom(buffer, ref sender);
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset && !linked.IsCancellationRequested)
                {
                    // Windows reports an earlier reply's ICMP port-unreachable here; keep going.
                    continue;
                }
                catch (Exception) when (linked.IsCancellationRequested)
                {
                    break;
                }
                catch (SocketException e)
                {
                    _output.WriteLine($"receive failed: {e.Message}");
                    continue;
                }

                var datagram = new byte[length];
                Buffer.BlockCopy(buffer, 0, datagram, 0, length);
                var reply = Answer(datagram, sender);
                if (reply == null) continue;

                try
                {
                    _socket.SendTo(reply, sender);
                }
                catch (Exception) when (linked.IsCancellationRequested)
                {
                    break;
                }
                catch (SocketException e)
                {
                    _output.WriteLine($"reply to {sender} failed: {e.Message}");
                }
            }
            _output.WriteLine("gateway stopped");
        }

        private byte[] Answer(byte[] datagram, EndPoint sender)
        {
            if (StartsWith(datagram, ConnectCommand))
            {
                lock (_sync) { _connectCount++; }
                _output.WriteLine($"connect from {sender}");
                return ConnectReply;
            }

            if (StartsWith(datagram, PackageCommand))
            {
                if (datagram.Length < HeaderLength)
                {
                    _output.WriteLine($"pn2et from {sender}: too short ({datagram.Length} bytes)");
                    return PackageFailReply;
                }

                int index = BinaryPrimitives.ReadUInt16LittleEndian(datagram.AsSpan(5, 2));
                int count = BinaryPrimitives.ReadUInt16LittleEndian(datagram.AsSpan(7, 2));
                var package = new PackageInfo(index, count, datagram.Length - HeaderLength);
                lock (_sync) { _packages.Add(package); }
                _output.WriteLine($"package {package.Index + 1}/{package.Count}, {package.Length} bytes");
                return PackageReply;
            }

            _output.WriteLine($"ignored {datagram.Length} bytes from {sender}: {Describe(datagram)}");
            return null;
        }

        private static bool StartsWith(byte[] source, byte[] prefix)
        {
            if (source.Length < prefix.Length) return false;

            for (int i = 0; i < prefix.Length; i++)
            {
                if (source[i] != prefix[i]) return false;
            }
            return true;
        }

        /// <summary>
        /// Printable ASCII as text, anything else as hex bytes; long datagrams are cut at 64 bytes.
        /// </summary>
        private static string Describe(byte[] datagram)
        {
            var shown = datagram.Take(64).ToArray();
            var suffix = datagram.Length > shown.Length ? " ..." : "";
            if (shown.All(b => b >= 0x20 && b < 0x7F))
            {
                return "\"" + Encoding.ASCII.GetString(shown) + "\"" + suffix;
            }
            return string.Join(" ", shown.Select(b => b.ToString("X2"))) + suffix;
        }
    }
}
