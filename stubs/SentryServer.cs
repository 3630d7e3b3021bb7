// Stand-in Sentry server for tests: listens on the loopback URL it is given, takes the SDK's
// envelope POSTs (gzip bodies unzipped), keeps each event item's JSON and answers 200.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading.Tasks;

namespace Stubs
{
    public sealed class SentryServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public SentryServer(string url)
        {
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(Serve);
        }

        public ConcurrentQueue<string> Events { get; } = new ConcurrentQueue<string>();

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; } // the listener was closed
                var body = context.Request.InputStream;
                if (context.Request.Headers["Content-Encoding"] == "gzip")
                    body = new GZipStream(body, CompressionMode.Decompress);
                using (var reader = new StreamReader(body))
                {
                    reader.ReadLine(); // the envelope's header
                    // Each item is a header line and a payload line.
                    for (var header = reader.ReadLine(); header != null; header = reader.ReadLine())
                    {
                        var payload = reader.ReadLine();
                        if (header.Contains("\"type\":\"event\"")) Events.Enqueue(payload);
                    }
                }
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
