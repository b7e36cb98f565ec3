/*
 * Tests the Downloader against a real HTTP listener on a loopback port. The constructor finds a
 * free port, starts an HttpListener and serves requests on a background thread. Dispose stops the
 * listener, which ends that thread, and deletes the download folder. Serve answers /big.bin with a
 * 250000-byte pattern, /text with a short UTF-8 string and any other path with 404, so the tests
 * can check block downloads, replacing an existing file, plain text requests and failures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Utilities;
using Xunit;

namespace BuCo.Tests.Utilities
{
    // Downloads from a small HTTP server on 127.0.0.1 inside the test.
    public class DownloaderTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread serverThread;
        private readonly string baseUrl;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "dl-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// 250000 bytes is more than two blocks of at most 100000 bytes. The repeating pattern
        /// changes the content if a block lands in the wrong place.
        /// </summary>
        private readonly byte[] big = Enumerable.Range(0, 250000).Select(i => (byte)(i * 7)).ToArray();

        public DownloaderTests()
        {
            // Port 0 asks the system for a free port. The probe is stopped right away so the
            // HttpListener can take the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            baseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            serverThread = new Thread(Serve) { IsBackground = true };
            serverThread.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose stops the listener, and returning then ends the
                // thread.
                try { context = listener.GetContext(); }
                catch { return; }

                byte[] body;
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/big.bin": body = big; break;
                    case "/text": body = Encoding.UTF8.GetBytes("hello from the test server"); break;
                    default: context.Response.StatusCode = 404; body = new byte[0]; break;
                }
                // Setting the length before writing sends a Content-Length header, so the client
                // learns the total that each progress call reports.
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        [Fact]
        public void AFileIsDownloadedInBlocksWithProgress()
        {
            var target = Path.Combine(dir, "sub", "big.bin");
            var progress = new List<Tuple<int, int, long>>();

            // The callback receives the block number, the block size and the total length.
            new Downloader().DownloadFile(baseUrl + "big.bin", target, (block, size, total) => progress.Add(Tuple.Create(block, size, total)));

            Assert.Equal(big, File.ReadAllBytes(target));
            // No .part file may remain once the download has finished.
            Assert.False(File.Exists(target + ".part"));
            // Block numbers count up from 1 without gaps, the block sizes add up to the whole
            // body, and every call reports the full length.
            Assert.Equal(Enumerable.Range(1, progress.Count), progress.Select(p => p.Item1));
            Assert.Equal(big.Length, progress.Sum(p => p.Item2));
            Assert.All(progress, p => Assert.Equal(big.Length, p.Item3));
            Assert.All(progress, p => Assert.InRange(p.Item2, 1, 100000));
        }

        [Fact]
        public void ADownloadReplacesAnExistingFile()
        {
            var target = Path.Combine(dir, "text.txt");
            Directory.CreateDirectory(dir);
            // The old content is longer than the new one, so any leftover tail would show if the
            // file were not fully replaced. The stale .part file must not end up in the result
            // either.
            File.WriteAllText(target, "old and longer content than the new one has");
            File.WriteAllText(target + ".part", "left from a broken download");

            new Downloader().DownloadFile(baseUrl + "text", target);

            Assert.Equal("hello from the test server", File.ReadAllText(target));
            Assert.False(File.Exists(target + ".part"));
        }

        [Fact]
        public void AWebRequestReturnsTheText()
        {
            Assert.Equal("hello from the test server", new Downloader().MakeWebRequest(baseUrl + "text"));
        }

        [Fact]
        public void AMissingFileThrowsAndLeavesTheTargetAlone()
        {
            var target = Path.Combine(dir, "missing.bin");
            // The 404 arrives as a WebException whose Response carries the status, and no target
            // file may be created.
            var e = Assert.Throws<WebException>(() => new Downloader().DownloadFile(baseUrl + "missing.bin", target));
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)e.Response).StatusCode);
            Assert.False(File.Exists(target));
            Assert.Throws<WebException>(() => new Downloader().MakeWebRequest(baseUrl + "missing"));
        }
    }
}
