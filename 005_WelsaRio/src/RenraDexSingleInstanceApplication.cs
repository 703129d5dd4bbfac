using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace WelsaRio
{
    /// <summary>
    /// One tray per machine: the first instance listens on a loopback port (a named mutex does not
    /// lock across processes on Mono), a later one sends it its arguments and ends.
    /// </summary>
    internal static class RenraDexSingleInstanceApplication
    {
        internal delegate void NewInstanceMessageEventHandler(object sender, object message);

        /// <summary>Raised on the thread that called Initialize with the arguments of a later instance, joined by spaces.</summary>
        internal static event NewInstanceMessageEventHandler NewInstanceMessage;

        private const int Port = 47321;
        private static TcpListener listener;
        private static Control marshal;

        /// <summary>Hands the arguments to a running instance; false when there is none.</summary>
        internal static bool NotifyExistingInstance(string[] args)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, Port);
                    using (var writer = new StreamWriter(client.GetStream()))
                        writer.Write(string.Join(" ", args));
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        internal static void Initialize()
        {
            marshal = new Control();
            marshal.CreateControl();
            IntPtr handle = marshal.Handle;
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            new Thread(listen) { IsBackground = true }.Start();
        }

        private static void listen()
        {
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (var reader = new StreamReader(client.GetStream()))
                {
                    string message = reader.ReadToEnd();
                    marshal.BeginInvoke((MethodInvoker)(() => NewInstanceMessage?.Invoke(null, message)));
                }
            }
        }
    }
}
