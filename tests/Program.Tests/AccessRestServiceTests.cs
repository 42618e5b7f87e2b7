using System;
using System.Net;
using System.Threading;
using evranex.com.magic.backgroundTasks;
using evranex.com.magic.enums;
using evranex.com.magic.vo.backgroundTasks;
using Xunit;

namespace Program.Tests
{
    // A JSON reply to a GET or a POST is read in ServerJobTests (the reader's calls against the
    // server stand-in); here the failure path.
    public class AccessRestServiceTests
    {
        // Answers one request on 127.0.0.1 with the status and body given.
        private static string Serve(int iStatus, string strBody)
        {
            string strPrefix = Loopback.FreeBaseUrl();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(strPrefix);
            listener.Start();
            new Thread(() =>
            {
                HttpListenerContext ctx = listener.GetContext();
                ctx.Response.StatusCode = iStatus;
                byte[] body = System.Text.Encoding.UTF8.GetBytes(strBody);
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
                listener.Stop();
            }) { IsBackground = true }.Start();
            return strPrefix;
        }

        private static object Run(HttpRequestMethods method, AccessRestServiceVO objData)
        {
            object result = "not called";
            ManualResetEventSlim done = new ManualResetEventSlim();
            new AccessRestService(method).StartTask(objData, new Action<object>(r => { result = r; done.Set(); }));
            Assert.True(done.Wait(20000));
            return result;
        }

        [Fact]
        public void AFailedGetGivesTheEmptyString()
        {
            Assert.Equal(string.Empty, Run(HttpRequestMethods.GET, new AccessRestServiceVO { URL = Serve(500, "{}") + "products.json", ContentType = "application/json" }));
        }
    }
}
