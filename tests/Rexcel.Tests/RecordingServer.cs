/*
 * Serves HTTP on a free loopback port for tests that must inspect request headers or force a
 * status. Every request overwrites LastHeaders and receives whatever Status and Body hold at that
 * moment. Serve loops on a thread-pool task until Dispose closes the listener.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Rexcel.Tests
{
    /// <summary>A loopback listener that records the headers of the last request and answers a set status and body.</summary>
    public class RecordingServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public string Url { get; }
        public NameValueCollection LastHeaders { get; private set; }
        public int Status { get; set; } = 200;
        public string Body { get; set; } = "[]";

        public RecordingServer()
        {
            Url = "http://127.0.0.1:" + ApiFixture.FreePort();
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                // Only the last request's headers are kept, and LastHeaders stays null until a
                // request arrives.
                LastHeaders = context.Request.Headers;
                // Status and Body are read per request, so a test can change them between calls.
                context.Response.StatusCode = Status;
                var bytes = Encoding.UTF8.GetBytes(Body);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response sends it and frees the connection for the next request.
                context.Response.Close();
            }
        }

        /// <summary>
        /// Closing the listener stops IsListening, which ends the Serve loop.
        /// </summary>
        public void Dispose() => _listener.Close();
    }
}
