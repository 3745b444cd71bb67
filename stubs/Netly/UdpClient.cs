// Replacement for the Netly UDP client: a connected UDP socket with a background receive loop.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Netly.Core
{
    public class Host
    {
        public Host(string ip, int port)
        {
            EndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
        }

        public IPEndPoint EndPoint { get; }
    }
}

namespace Netly
{
    /// <summary>
    /// Open raises OnOpen on the calling thread; OnData and OnError come from the receive thread.
    /// Close turns IsOpened false before it raises OnClose.
    /// </summary>
    public class UdpClient
    {
        private Socket _socket;
        private Action _onOpen;
        private Action _onClose;
        private Action<Exception> _onError;
        private Action<byte[]> _onData;

        public bool IsOpened { get; private set; }

        public void OnOpen(Action callback) => _onOpen += callback;

        public void OnClose(Action callback) => _onClose += callback;

        public void OnError(Action<Exception> callback) => _onError += callback;

        public void OnData(Action<byte[]> callback) => _onData += callback;

        public void Open(Netly.Core.Host host)
        {
            try
            {
                _socket = new Socket(host.EndPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                _socket.Connect(host.EndPoint);
            }
            catch (Exception e)
            {
                _onError?.Invoke(e);
                return;
            }
            IsOpened = true;
            var socket = _socket;
            new Thread(() => Receive(socket)) { IsBackground = true }.Start();
            _onOpen?.Invoke();
        }

        public void Close()
        {
            if (!IsOpened) return;
            IsOpened = false;
            _socket.Dispose();
            _onClose?.Invoke();
        }

        public void ToData(byte[] data)
        {
            if (IsOpened) _socket.Send(data);
        }

        public void ToData(string text) => ToData(Encoding.ASCII.GetBytes(text));

        private void Receive(Socket socket)
        {
            var buffer = new byte[65536];
            while (true)
            {
                int length;
                try
                {
                    length = socket.Receive(buffer);
                }
                catch (Exception e)
                {
                    // A socket that Close disposed ends quietly; any other error, an ICMP
                    // port-unreachable included, is reported.
                    if (ReferenceEquals(socket, _socket) && IsOpened) _onError?.Invoke(e);
                    return;
                }
                try
                {
                    _onData?.Invoke(buffer.Take(length).ToArray());
                }
                catch (Exception e)
                {
                    _onError?.Invoke(e);
                }
            }
        }
    }
}
