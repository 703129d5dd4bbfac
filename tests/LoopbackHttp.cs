using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests
{
    /// <summary>A web server on 127.0.0.1 for the tests: each request goes to the handler, which answers from what it is sent.</summary>
    sealed class LoopbackHttp : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Url;

        public LoopbackHttp(Action<HttpListenerContext> handler)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try { handler(context); }
                        finally { context.Response.Close(); }
                    });
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
