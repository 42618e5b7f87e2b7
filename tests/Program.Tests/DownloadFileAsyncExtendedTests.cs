using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using evranex.com.magic.model;
using model.com.magic.model;
using Xunit;

namespace Program.Tests
{
    // Downloads from a local HttpListener that honours "Range: bytes=N-" as a content server does.
    public class DownloadFileAsyncExtendedTests
    {
        /// <summary>
        /// A period of 251 does not divide the download sizes or offsets, so bytes appended at the
        /// wrong offset will not match the expected content.
        /// </summary>
        private static readonly byte[] Content = Enumerable.Range(0, 100000).Select(i => (byte)(i % 251)).ToArray();

        // Serves one request; holdAfter > 0 sends that many bytes, then waits for release.
        private static string Serve(ManualResetEventSlim release = null, int holdAfter = 0)
        {
            string prefix = Loopback.FreeBaseUrl();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                HttpListenerContext ctx = listener.GetContext();
                int from = 0;
                string range = ctx.Request.Headers["Range"];
                if (range != null)
                {
                    // Only the open-ended "bytes=N-" form is parsed; any other Range value throws
                    // here.
                    from = int.Parse(range.Substring("bytes=".Length).TrimEnd('-'));
                    ctx.Response.StatusCode = 206;
                    ctx.Response.AddHeader("Content-Range", "bytes " + from + "-" + (Content.Length - 1) + "/" + Content.Length);
                }
                // The length is the remainder from the requested offset, e.g. 100000 - 30000 =
                // 70000 for a resume.
                ctx.Response.ContentLength64 = Content.Length - from;
                try
                {
                    if (holdAfter > 0)
                    {
                        // Flushing the first holdAfter bytes lets the client report progress while
                        // the response is still open, so it can cancel mid-body.
                        ctx.Response.OutputStream.Write(Content, from, holdAfter);
                        ctx.Response.OutputStream.Flush();
                        release.Wait(10000);
                    }
                    ctx.Response.OutputStream.Write(Content, from + holdAfter, Content.Length - from - holdAfter);
                    ctx.Response.Close();
                }
                catch (Exception)
                {
                    // the client went away (cancel)
                }
                // The listener serves exactly one request and then stops.
                listener.Stop();
            }) { IsBackground = true }.Start();
            return prefix + "item.zip";
        }

        private static FileDownloadCompletedEventArgs Download(DownloadFileAsyncExtended client, string url, string file, DownloadParams token, bool resume)
        {
            FileDownloadCompletedEventArgs done = null;
            ManualResetEventSlim finished = new ManualResetEventSlim();
            client.DownloadProgressChanged += (s, e) =>
            {
                DownloadParams p = (DownloadParams)e.UserToken;
                lock (p)
                {
                    // Events may arrive out of order off a UI thread; keep the furthest.
                    if (e.BytesReceived >= p.ReceivedByte)
                    {
                        p.ReceivedByte = e.BytesReceived;
                        p.TotalByte = e.TotalBytesToReceive;
                    }
                }
            };
            // Both handlers are attached before the download starts, so no event is missed.
            client.DownloadCompleted += (s, e) => { done = e; finished.Set(); };
            client.DowloadFileAsync(url, file, token, resume);
            Assert.True(finished.Wait(20000));
            return done;
        }

        private static string TempFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dl-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, "item.zip");
        }

        [Fact]
        public void ResumeAppendsToThePartOnDiskAndCountsIt()
        {
            string file = TempFile();
            // The first 30000 bytes are already on disk, so a resume should ask for
            // "bytes=30000-".
            File.WriteAllBytes(file, Content.Take(30000).ToArray());
            DownloadParams token = new DownloadParams { Path = file };

            FileDownloadCompletedEventArgs e = Download(new DownloadFileAsyncExtended(), Serve(), file, token, true);

            Assert.Null(e.ErrorMessage);
            Assert.Same(token, e.UserToken);
            Assert.Equal(Content, File.ReadAllBytes(file));
            // Progress events can still arrive after completion, so the count is polled rather
            // than read once.
            Assert.True(SpinWait.SpinUntil(() => token.ReceivedByte == Content.Length, 5000));
            Assert.Equal(Content.Length, token.TotalByte);
        }

        [Fact]
        public void CancelStopsWithoutAnErrorAndLeavesAPartialCount()
        {
            string file = TempFile();
            DownloadParams token = new DownloadParams { Path = file };
            ManualResetEventSlim release = new ManualResetEventSlim();
            DownloadFileAsyncExtended client = new DownloadFileAsyncExtended { ProgressUpdateFrequency = DownloadFileAsyncExtended.UpdateFrequency.AtEveryBytesRead };
            // Cancelling on the first progress event stops the download while the server is
            // holding the rest back.
            client.DownloadProgressChanged += (s, e) => client.CancelAsync();

            FileDownloadCompletedEventArgs e = Download(client, Serve(release, 10000), file, token, false);
            // Lets the server thread finish its write and stop the listener.
            release.Set();

            Assert.True(e.Cancelled);
            Assert.Null(e.ErrorMessage);
            Assert.True(client.CancelDownload);
            Assert.True(SpinWait.SpinUntil(() => token.TotalByte == Content.Length, 5000));
            // The download stopped early, so the furthest count stays below the full length.
            Assert.True(token.ReceivedByte < token.TotalByte);
        }
    }
}
