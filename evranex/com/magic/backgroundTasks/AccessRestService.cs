/*
 * Runs one HTTP call to a REST service on a BackgroundWorker thread and hands the result to a
 * caller-supplied delegate. StartTask packs the request data and delegate into a BackgroundTaskVO,
 * DoWork unpacks them into instance fields, and Execute picks the GET or POST path from the method
 * fixed in the constructor. The result travels back through the _dynObj field rather than the
 * worker's Result. OnExecutionComplete passes it to the delegate, then detaches the worker and
 * clears the request fields. A POST that gets a 405 over plain http is retried once over https.
 */
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.vo.backgroundTasks;
using evranex.com.utils;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;

namespace evranex.com.magic.backgroundTasks
{
    public class AccessRestService
    {
        /// <summary>
        /// serviceRequestMethod
        /// GET/POST method
        /// </summary>
        private readonly HttpRequestMethods _requestMethod;

        /// <summary>
        /// The method is fixed for the life of the instance; any value other than GET takes the
        /// POST path in Execute.
        /// </summary>
        public AccessRestService(HttpRequestMethods requestMethod)
        {
            _requestMethod = requestMethod;
        }

        /// <summary>
        /// 180000 ms, three minutes, used as the request timeout for both GET and POST.
        /// </summary>
        private const int TIMEOUT = 3 * 60000;
        /// <summary>
        /// Holds the result of the current run: null until a call succeeds, the parsed or raw
        /// response on success, or string.Empty when Execute catches an exception.
        /// </summary>
        private object _dynObj;
        protected AccessRestServiceVO _objData;
        protected Delegate _onCompleteHandler;

        public void StartTask(AccessRestServiceVO objData, Delegate onCompleteHandler)
        {
            // Reset so that a result from an earlier run on this instance is not handed to the new
            // delegate when this run produces none, such as for an invalid URL.
            _dynObj = null;
            BackgroundWorker worker = new BackgroundWorker();
            BackgroundTaskVO<AccessRestServiceVO> obj = new BackgroundTaskVO<AccessRestServiceVO>
            {
                Data = objData,
                CompleteHandler = onCompleteHandler
            };
            worker.DoWork += DoWork;
            worker.RunWorkerCompleted += OnExecutionComplete;
            // DoWork runs on a thread-pool thread; OnExecutionComplete is raised afterwards, on
            // the starting thread's synchronization context if it has one.
            worker.RunWorkerAsync(obj);
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            _objData = ((BackgroundTaskVO<AccessRestServiceVO>)e.Argument).Data;
            _onCompleteHandler = ((BackgroundTaskVO<AccessRestServiceVO>)e.Argument).CompleteHandler;
            BackgroundWorker worker = (BackgroundWorker)sender;
            Execute(worker, e);
        }

        /// <summary>
        /// Calls the service with the configured request method.
        /// On failure the result is set to string.Empty.
        /// </summary>
        /// <param name="worker"></param>
        /// <param name="e"></param>
        protected void Execute(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                if (_requestMethod == HttpRequestMethods.GET)
                {
                    CallServiceWithGetMethod();
                }
                else
                {
                    CallServiceWithPostMethod();
                }
            }
            catch (Exception)
            {
                // Reached for a failed GET, a null Params, or a POST response that is not valid
                // JSON; WebExceptions from POST are handled inside CallServiceWithPostMethod and
                // do not get here.
                _dynObj = string.Empty;
            }
        }

        /// <summary>
        /// Calls the service with the GET method.
        /// </summary>
        private void CallServiceWithGetMethod()
        {
            string contentType = _objData.ContentType;
            WebHeaderCollection headers = _objData.Headers;
            // The callback is set process-wide on ServicePointManager, so it applies to every
            // request made through it, not only this one.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(AcceptAllCertifications);

            if (!string.IsNullOrEmpty(_objData.URL))
            {
                _objData.URL = _objData.URL.Replace(" ", "%20");
            }

            // If the URL fails this check, no request is made and _dynObj stays null.
            if (CommonUtil.IsValidURI(_objData.URL))
            {
                var request = (HttpWebRequest)WebRequest.Create(_objData.URL);

                request.Method = "GET";

                if (contentType != null)
                {
                    request.ContentType = contentType;
                }

                if (headers != null)
                {
                    request.Headers = headers;
                }

                request.ProtocolVersion = HttpVersion.Version11;
                request.Timeout = TIMEOUT;
                request.KeepAlive = false;
                request.ServicePoint.Expect100Continue = false;
                using (var sr = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    string result = sr.ReadToEnd();

                    // The exact string comparison means a value such as "application/json;
                    // charset=utf-8" returns the raw string instead of a parsed object.
                    if (contentType == "application/json")
                    {
                        _dynObj = JsonConvert.DeserializeObject(result);
                    }
                    else
                    {
                        _dynObj = result;
                    }
                }

            }
        }

        /// <summary>
        /// Calls the service with the POST method.
        /// </summary>
        private void CallServiceWithPostMethod()    
        {
            string serviceParams = _objData.Params;

            // Params is sent as the UTF-8 body; a null Params throws here, outside the try, and
            // ends in Execute's catch.
            byte[] contentBytes = Encoding.UTF8.GetBytes(serviceParams);
            WebHeaderCollection headers = _objData.Headers;         // set headers
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(AcceptAllCertifications);

            try
            {
                if (!string.IsNullOrEmpty(_objData.URL))
                {
                    _objData.URL = _objData.URL.Replace(" ", "%20");
                }

                if (CommonUtil.IsValidURI(_objData.URL))
                {
                    var request = (HttpWebRequest) WebRequest.Create(_objData.URL);
                    request.Timeout = TIMEOUT;
                    request.Method = "POST";

                    if (headers != null)
                    {
                        request.Headers = headers;
                    }

                   
                    // The body is always labelled as JSON, whatever ContentType the request data
                    // carries.
                    request.ContentType = "application/json";


                    if (headers != null)
                    {
                        request.Headers = headers;
                        request.ContentType = "application/json";
                    }

                    Stream reqStream = request.GetRequestStream();
                    reqStream.Write(contentBytes, 0, contentBytes.Length);
                    reqStream.Close();

                    using (var sr = new StreamReader(request.GetResponse().GetResponseStream()))
                    {
                        string result = sr.ReadToEnd(); // read response data string.

                        // Every POST response is parsed as JSON; a non-JSON body throws and leaves
                        // the result as string.Empty through Execute.
                        dynamic jsonDataResult = JsonConvert.DeserializeObject(result);

                        // Send canary response from licensing, methodNotAllowed response
                        if (jsonDataResult != null && jsonDataResult.licensingSrvRes?.code?.Value == 405 && _objData.URL.StartsWith("http://"))
                        {
                            _objData.URL = _objData.URL.Replace("http://", "https://");
                            Config.UpdateServicesPrimaryDomain();
                            CallServiceWithPostMethod();
                        }
                        else
                        {
                            _dynObj = jsonDataResult;
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                Handle405Exception(ex);
            }
        }

        private void Handle405Exception(WebException ex)
        {
            // ex.Response is null when no HTTP reply arrived, such as on a timeout, so the cast
            // yields null and nothing is retried.
            HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
            // Only an HTTP 405 status on http is retried, the same way as the JSON 405 above. Any
            // other WebException ends here with _dynObj still null, so the callback receives null.
            if (errorResponse != null && errorResponse.StatusCode == HttpStatusCode.MethodNotAllowed && _objData.URL.StartsWith("http://"))
            {
                _objData.URL = _objData.URL.Replace("http://", "https://");
                Config.UpdateServicesPrimaryDomain();
                CallServiceWithPostMethod();
            }
        }

        private bool AcceptAllCertifications(object sender, X509Certificate certification, X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // Returns true only when validation found no policy errors, so certificate problems
            // still fail the request.
            return sslPolicyErrors == SslPolicyErrors.None;
        } // end of method acceptAllCertifications()

        /// <summary>
        /// Executed when async thread is completed on one of the previous DoWork operations.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExecutionComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The handler is invoked with exactly one argument, so the delegate must take a
                // single parameter that accepts null, string.Empty, a string or a parsed JSON
                // object.
                object[] param = { _dynObj };
                _onCompleteHandler.DynamicInvoke(param);
                BackgroundWorker worker = (BackgroundWorker)sender;
                // If the handler throws, control goes to the catch and these unsubscribe and
                // Dispose steps are not run for that worker.
                worker.DoWork -= DoWork;
                worker.RunWorkerCompleted -= OnExecutionComplete;
                worker.Dispose();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, @"BackgroundTask ==> onExecutionComplete()" + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            finally
            {
                // Cleared in every case, so the instance no longer holds the request data or the
                // delegate once the callback has run.
                _objData = null;
                _onCompleteHandler = null;
            }
        } // end of method onExecutionComplete()
    }
}
