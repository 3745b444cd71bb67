// Stand-in for the gateway device: the console program that runs the Gateway on a port.
using System.Runtime.InteropServices;

namespace GatewayDevice
{
    internal static class Program
    {
        /// <summary>
        /// Usage: GatewayDevice PORT. Listens on 127.0.0.1:PORT until Ctrl+C (or SIGTERM).
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port) || port < 0 || port > 65535)
            {
                Console.Error.WriteLine("usage: GatewayDevice PORT   (listens for UDP on 127.0.0.1:PORT)");
                return 2;
            }

            using var cancel = new CancellationTokenSource();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                cancel.Cancel();
            };
            using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
            {
                context.Cancel = true;
                cancel.Cancel();
            });

            Gateway gateway;
            try
            {
                gateway = new Gateway(port);
            }
            catch (System.Net.Sockets.SocketException e)
            {
                Console.Error.WriteLine($"cannot listen on 127.0.0.1:{port}: {e.Message}");
                return 1;
            }

            using (gateway)
            {
                gateway.Run(cancel.Token);
            }
            return 0;
        }
    }
}
