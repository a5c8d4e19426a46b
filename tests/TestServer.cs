/*
 * A small HTTP server for the tests. A background thread takes one connection at a time on a free
 * loopback port, records the request line, looks the path up in Answers and replies with that body
 * or an empty 404, then closes the connection. The lookup gives the same path for a plain request
 * line and for one carrying a full address, so it serves both as a web server and as a proxy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// An HTTP listener on 127.0.0.1 that answers each path from Answers (404 otherwise), also in
    /// proxy form, and records each request line.
    /// </summary>
    internal sealed class TestServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port, which Url reads back after Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly Dictionary<string, byte[]> Answers = new Dictionary<string, byte[]>();
        public readonly List<string> Requests = new List<string>();

        public TestServer()
        {
            listener.Start();
            // A background thread does not keep the process alive while it waits in
            // AcceptTcpClient.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url
        {
            get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (var client = listener.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var requestLine = reader.ReadLine();
                        // Reads and drops the headers up to the blank line; a request body is
                        // never read.
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        // Locked because this list is filled on the server thread.
                        lock (Requests) Requests.Add(requestLine);

                        byte[] body;
                        var found = Answers.TryGetValue(new Uri(new Uri("http://localhost"), requestLine.Split(' ')[1]).AbsolutePath, out body);
                        body = body ?? new byte[0];
                        // Content-Length tells the client where the body ends, and Connection:
                        // close matches closing the socket after each answer.
                        var head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(body, 0, body.Length);
                    }
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            // Stopping the listener makes the waiting AcceptTcpClient throw, which the catch in
            // Serve takes and so ends the thread.
            listener.Stop();
        }
    }
}
