using System;
using System.IO;
using System.Net;
using System.Threading;
using evranex.com.magic.backgroundTasks;
using evranex.com.magic.enums;
using evranex.com.magic.vo.backgroundTasks;
using Xunit;

namespace Program.Tests
{
    public class AccessRestServiceTests
    {
        // Answers one request on 127.0.0.1 with the status and body given; asked gets the method,
        // the path and query, and the request body.
        private static string Serve(int iStatus, string strBody, string[] asked)
        {
            string strPrefix = Loopback.FreeBaseUrl();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(strPrefix);
            listener.Start();
            new Thread(() =>
            {
                HttpListenerContext ctx = listener.GetContext();
                asked[0] = ctx.Request.HttpMethod;
                asked[1] = ctx.Request.Url.PathAndQuery;
                asked[2] = new StreamReader(ctx.Request.InputStream).ReadToEnd();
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
        public void GetReadsTheJsonReply()
        {
            string[] asked = new string[3];
            dynamic reply = Run(HttpRequestMethods.GET, new AccessRestServiceVO { URL = Serve(200, "{\"code\":200,\"ids\":[3,5]}", asked) + "products.json?user=a b", ContentType = "application/json" });

            Assert.Equal(200, (int)reply.code);
            Assert.Equal(5, (int)reply.ids[1]);
            Assert.Equal("GET", asked[0]);
            Assert.Equal("/products.json?user=a%20b", asked[1]);
        }

        [Fact]
        public void PostSendsTheParamsAndReadsTheJsonReply()
        {
            string[] asked = new string[3];
            dynamic reply = Run(HttpRequestMethods.POST, new AccessRestServiceVO { URL = Serve(200, "{\"licensingSrvRes\":{\"code\":200}}", asked) + "activate.json", Params = "{\"userName\":\"u\"}" });

            Assert.Equal(200, (int)reply.licensingSrvRes.code);
            Assert.Equal("POST", asked[0]);
            Assert.Equal("{\"userName\":\"u\"}", asked[2]);
        }

        [Fact]
        public void AFailedGetGivesTheEmptyString()
        {
            string[] asked = new string[3];

            Assert.Equal(string.Empty, Run(HttpRequestMethods.GET, new AccessRestServiceVO { URL = Serve(500, "{}", asked) + "products.json", ContentType = "application/json" }));
        }
    }
}
