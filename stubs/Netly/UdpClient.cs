// Replacement for the Netly UDP client: a connected UDP socket with a background receive loop.
using System.Net.Sockets;
using System.Text;
using Netly.Core;

namespace Netly
{
    /// <summary>
    /// Sends datagrams to one host and raises OnData for each datagram received from it.
    /// - Open connects the socket, starts the receive loop on a background thread and then raises
    ///   OnOpen on the calling thread, so OnOpen may already send; a failed Open raises OnError.
    /// - OnData and OnError are raised on the receive thread.
    /// - Close stops the loop, turns IsOpened false and then raises OnClose on the calling thread,
    ///   once per Open; a second Close does nothing, and the socket error caused by Close is not
    ///   reported.
    /// - A socket error, or an exception thrown by the OnData handler, is raised through OnError
    ///   and then closes the client (IsOpened false, OnClose).
    /// </summary>
    public class UdpClient
    {
        private const int MaxDatagramSize = 65536;

        private readonly object _sync = new object();
        private Socket _socket;
        private volatile bool _opened;

        private Action _onOpen;
        private Action _onClose;
        private Action<Exception> _onError;
        private Action<byte[]> _onData;

        public bool IsOpened => _opened;

        public Host Host { get; private set; }

        public void OnOpen(Action callback)
        {
            _onOpen += callback;
        }

        public void OnClose(Action callback)
        {
            _onClose += callback;
        }

        public void OnError(Action<Exception> callback)
        {
            _onError += callback;
        }

        public void OnData(Action<byte[]> callback)
        {
            _onData += callback;
        }

        /// <summary>
        /// Does nothing while the client is open. A closed client can be opened again.
        /// </summary>
        public void Open(Host host)
        {
            if (host == null) throw new ArgumentNullException(nameof(host));

            Exception failure = null;
            lock (_sync)
            {
                if (_socket != null) return;

                Socket socket = null;
                try
                {
                    socket = new Socket(host.Address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                    socket.Connect(host.EndPoint);
                }
                catch (Exception e)
                {
                    socket?.Dispose();
                    failure = e;
                }

                if (failure == null)
                {
                    _socket = socket;
                    Host = host;
                    _opened = true;

                    var receiver = new Thread(() => ReceiveLoop(socket))
                    {
                        IsBackground = true,
                        Name = "Netly.UdpClient receive " + host,
                    };
                    receiver.Start();
                }
            }

            if (failure != null)
            {
                _onError?.Invoke(failure);
                return;
            }

            _onOpen?.Invoke();
        }

        public void Close()
        {
            CloseSocket(null);
        }

        /// <summary>
        /// Closes the current socket, or only the given one when it is still current, and raises
        /// OnClose if this call closed it.
        /// </summary>
        private void CloseSocket(Socket expected)
        {
            Socket socket;
            lock (_sync)
            {
                socket = _socket;
                if (socket == null) return;
                if (expected != null && !ReferenceEquals(socket, expected)) return;

                _socket = null;
                _opened = false;
            }

            // Disposing wakes the receive loop, which sees that the socket is no longer current
            // and ends quietly.
            socket.Dispose();

            _onClose?.Invoke();
        }

        /// <summary>
        /// Sends one datagram. Does nothing while the client is not open.
        /// </summary>
        public void ToData(byte[] data)
        {
            var socket = _socket;
            if (socket == null || data == null) return;

            try
            {
                socket.Send(data);
            }
            catch (ObjectDisposedException)
            {
                // Closed while sending.
            }
            catch (SocketException e)
            {
                Fail(socket, e);
            }
        }

        /// <summary>
        /// Sends the UTF-8 bytes of the text, which are its ASCII bytes for ASCII text.
        /// </summary>
        public void ToData(string text)
        {
            if (text == null) return;

            ToData(Encoding.UTF8.GetBytes(text));
        }

        private bool IsCurrent(Socket socket)
        {
            lock (_sync)
            {
                return ReferenceEquals(_socket, socket);
            }
        }

        private void ReceiveLoop(Socket socket)
        {
            var buffer = new byte[MaxDatagramSize];
            while (true)
            {
                int length;
                try
                {
                    length = socket.Receive(buffer);
                }
                catch (Exception e)
                {
                    // An ICMP port-unreachable (ConnectionReset on Windows, ConnectionRefused on
                    // Linux) lands here too: it is an error like any other and closes the client.
                    Fail(socket, e);
                    return;
                }

                var data = new byte[length];
                Buffer.BlockCopy(buffer, 0, data, 0, length);

                try
                {
                    _onData?.Invoke(data);
                }
                catch (Exception e)
                {
                    Fail(socket, e);
                    return;
                }

                if (!IsCurrent(socket)) return;
            }
        }

        /// <summary>
        /// Reports an error of the given socket and closes the client, unless that socket has
        /// already been closed (then the error is the one our own Close caused).
        /// </summary>
        private void Fail(Socket socket, Exception error)
        {
            if (!IsCurrent(socket)) return;

            try
            {
                _onError?.Invoke(error);
            }
            catch
            {
                // Nothing is left to report an exception of the error handler to.
            }

            try
            {
                CloseSocket(socket);
            }
            catch
            {
                // Same for the close handler, when it runs on the receive thread.
            }
        }
    }
}
