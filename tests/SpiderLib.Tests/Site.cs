using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpiderLib.Tests
{
    // A small web site served on 127.0.0.1 for the crawl tests; a path it does not hold answers 404.
    public class Site : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        public readonly Hashtable pages = new Hashtable();
        public readonly string root;
        public int delay;// milliseconds the site takes over each request

        public Site()
        {
            // Port 0 lets the OS pick a free port. The probe is stopped so the HttpListener can
            // bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            root = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(root);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        // the folder the saved pages of this site land in, below the current folder
        public string folder
        {
            get { return new Uri(root).Host + new Uri(root).Port; }
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    // GetContext blocks until a request arrives. After Dispose closes the listener
                    // it throws, and the empty catch ends the thread.
                    HttpListenerContext ctx = _listener.GetContext();
                    Thread.Sleep(delay);
                    // The key is the path without its leading slash, e.g. "/news/a.htm" looks up
                    // "news/a.htm". A query string is not part of it.
                    string body = (string)pages[ctx.Request.Url.AbsolutePath.TrimStart('/')];
                    if (body == null)
                        ctx.Response.StatusCode = 404;
                    else
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(body);
                        ctx.Response.ContentLength64 = bytes.Length;
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    // Closing sends the response, including a 404 with an empty body.
                    ctx.Response.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    // Runs a test in a new empty current folder, and restores the old one after it.
    public class TempDir : IDisposable
    {
        readonly string _old = Directory.GetCurrentDirectory();
        public readonly string path = Path.Combine(Path.GetTempPath(), "spiderlib" + Guid.NewGuid().ToString("N"));

        public TempDir()
        {
            Directory.CreateDirectory(path);
            // The current folder is process-wide, which is why the assembly attribute above turns
            // off parallel tests.
            Directory.SetCurrentDirectory(path);
        }

        public void Dispose()
        {
            // The folder is left before it is deleted, since Windows will not delete a folder that
            // is some process's current folder.
            Directory.SetCurrentDirectory(_old);
            Directory.Delete(path, true);
        }
    }
}
