using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace garnolor.Tests
{
    // A small HTTP listener on this machine that answers each request with what the test gives.
    sealed class TestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string BaseUrl;
        public readonly List<string> Requests = new List<string>();

        public TestServer(Func<byte[]> answer)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = listener.GetContext();
                        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        lock (Requests)
                        {
                            Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + body);
                        }
                        byte[] reply = answer();
                        context.Response.ContentLength64 = reply.Length;
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
