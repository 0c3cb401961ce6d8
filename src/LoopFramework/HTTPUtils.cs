using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using UnityEngine;

namespace LoopFramework
{
    /// <summary>
    /// Non-blocking HTTP GET and POST with a time-out. A request runs in the background; its
    /// response waits in a queue and its callback is called from Update, on the main thread.
    /// The environment variable ONLINE_SERVER_URL (e.g. http://127.0.0.1:5123), when set, takes
    /// the place of the scheme, host and port of every URL requested, keeping path and query.
    /// </summary>
    public static class HTTPUtils
    {
        public class HTTPResponse
        {
            // true only for status 200
            public bool isSuccess;
            // the server's time, from the Date header of the response, as local time
            public DateTime receiveTime;
            public string data;
            // the HTTP status code, or -1 when no response came back (no connection, time-out)
            public int errorCode;
        }

        private const string SERVER_URL_SETTING = "ONLINE_SERVER_URL";

        // No proxy: the server the setting names is on this machine.
        private static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseProxy = false });
        private static readonly Queue<KeyValuePair<Action<HTTPResponse>, HTTPResponse>> s_responses = new Queue<KeyValuePair<Action<HTTPResponse>, HTTPResponse>>();

        public static void SendHttpGet(string url, Action<HTTPResponse> callback, int timeOutSec)
        {
            Send(HttpMethod.Get, url, null, callback, timeOutSec);
        }

        /// <summary>
        /// The form is sent url-encoded, as the engine encodes it.
        /// </summary>
        public static void SendHttpPost(string url, WWWForm form, Action<HTTPResponse> callback, int timeOutSec)
        {
            ByteArrayContent content = new ByteArrayContent(form.data);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            Send(HttpMethod.Post, url, content, callback, timeOutSec);
        }

        /// <summary>
        /// Delivers every response that has arrived. The time-outs run on the clock, so dtSec is
        /// not used.
        /// </summary>
        public static void Update(float dtSec)
        {
            while (true)
            {
                KeyValuePair<Action<HTTPResponse>, HTTPResponse> item;
                lock (s_responses)
                {
                    if (s_responses.Count == 0)
                        return;
                    item = s_responses.Dequeue();
                }

                if (item.Key != null)
                    item.Key(item.Value);
            }
        }

        private static async void Send(HttpMethod method, string url, HttpContent content, Action<HTTPResponse> callback, int timeOutSec)
        {
            HTTPResponse response = new HTTPResponse();
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(method, GetServerURL(url)))
                using (CancellationTokenSource timeOut = new CancellationTokenSource(TimeSpan.FromSeconds(timeOutSec)))
                {
                    request.Content = content;
                    using (HttpResponseMessage message = await s_client.SendAsync(request, timeOut.Token))
                    {
                        response.errorCode = (int)message.StatusCode;
                        response.isSuccess = (message.StatusCode == HttpStatusCode.OK);
                        response.data = await message.Content.ReadAsStringAsync(timeOut.Token);
                        response.receiveTime = message.Headers.Date.HasValue ? message.Headers.Date.Value.LocalDateTime : DateTime.Now;
                    }
                }
            }
            catch (Exception e)
            {
                Utility.Log("[LoopFramework.HTTPUtils] " + method + " " + url + " failed: " + e.Message);
                response.isSuccess = false;
                response.errorCode = -1;
                response.data = string.Empty;
                response.receiveTime = DateTime.Now;
            }

            lock (s_responses)
            {
                s_responses.Enqueue(new KeyValuePair<Action<HTTPResponse>, HTTPResponse>(callback, response));
            }
        }

        private static string GetServerURL(string url)
        {
            string serverURL = Environment.GetEnvironmentVariable(SERVER_URL_SETTING);
            if (string.IsNullOrEmpty(serverURL))
                return url;

            return serverURL.TrimEnd('/') + new Uri(url).PathAndQuery;
        }
    }
}
