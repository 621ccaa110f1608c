// In-test HTTP listener on 127.0.0.1 answering the web adapter's calls and a long-polling SignalR 2 hub.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace WelraTro.Tests.WebAdapter
{
    /// <summary>
    /// Every request runs on its own task and is recorded before it is answered, so tests can
    /// inspect calls even when no route matched. Paths under /signalr/ are answered by Hub, other
    /// paths by Routes, and anything unmatched gets a 404.
    /// </summary>
    internal sealed class FakeReportServer : IDisposable
    {
        public const string Json = "application/json; charset=utf-8";
        private readonly HttpListener m_listener = new HttpListener();
        /// <summary>
        /// Hub messages queued by Push and handed out one per poll request.
        /// </summary>
        private readonly BlockingCollection<string> m_hubMessages = new BlockingCollection<string>();

        public FakeReportServer()
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            m_listener.Prefixes.Add(Url);
            m_listener.Start();
            // The accept loop ends when GetContext throws after Dispose closes the listener.
            Task.Run(() =>
            {
                while (m_listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = m_listener.GetContext(); }
                    catch { return; }
                    Task.Run(() => Handle(ctx));
                }
            });
        }

        public string Url { get; }
        /// <summary>
        /// Keys are the lower-cased path after "/api/reportdesigner/", for example
        /// "getserviceinfo". Each value turns the request body into an Answer. Keys with capitals
        /// never match because the looked-up path is lowered.
        /// </summary>
        public ConcurrentDictionary<string, Func<string, Answer>> Routes { get; } = new ConcurrentDictionary<string, Func<string, Answer>>();
        public ConcurrentQueue<Recorded> Requests { get; } = new ConcurrentQueue<Recorded>();
        /// <summary>
        /// Set when the client sends the SignalR start request. Tests can wait on it before pushing
        /// messages.
        /// </summary>
        public ManualResetEventSlim HubStarted { get; } = new ManualResetEventSlim();

        public void Push(string method, object argument)
        {
            // Wraps one ReportExecutionHub invocation of the given method with a single argument
            // in a message frame with id "d-1". The next poll request delivers it.
            m_hubMessages.Add(JsonConvert.SerializeObject(new { C = "d-1", M = new[] { new { H = "ReportExecutionHub", M = method, A = new[] { argument } } } }));
        }

        public void Dispose() => m_listener.Close();

        private void Handle(HttpListenerContext ctx)
        {
            var request = ctx.Request;
            // The body is read once before routing, so both the record and the route handler
            // receive it.
            var body = new StreamReader(request.InputStream).ReadToEnd();
            var path = request.Url.AbsolutePath;
            // Records the last path segment in lower case, so "/api/reportdesigner/GetServiceInfo"
            // is recorded as "getserviceinfo". The query keeps its leading "?".
            Requests.Enqueue(new Recorded(request.HttpMethod, path.Substring(path.LastIndexOf('/') + 1).ToLowerInvariant(), request.Url.Query, request.ContentType, body, new System.Collections.Specialized.NameValueCollection(request.Headers)));
            // "/signalr/" is 9 characters long, so Substring(9) leaves the action, such as
            // "negotiate" or "poll".
            var answer = path.StartsWith("/signalr/") ? Hub(path.Substring(9), request.QueryString["transport"])
                : Routes.TryGetValue(path.Replace("/api/reportdesigner/", "").ToLowerInvariant(), out var route) ? route(body)
                : new Answer(404, "text/plain", "no route");
            try
            {
                ctx.Response.StatusCode = answer.Status;
                ctx.Response.ContentType = answer.Type;
                // A Cookie on the answer becomes an ASP.NET session cookie on the response.
                if (answer.Cookie != null)
                    ctx.Response.AppendHeader("Set-Cookie", ".AspNet.Cookies=" + answer.Cookie + "; path=/");
                var bytes = Encoding.UTF8.GetBytes(answer.Body);
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        private Answer Hub(string action, string transport)
        {
            switch (action)
            {
                case "negotiate":
                    // The negotiate reply turns WebSockets off and sets LongPollDelay to 0.
                    // Connect is answered only for the longPolling transport.
                    return new Answer(200, Json, "{\"Url\":\"/signalr\",\"ConnectionToken\":\"t1\",\"ConnectionId\":\"c1\",\"KeepAliveTimeout\":20.0,\"DisconnectTimeout\":30.0,\"ConnectionTimeout\":110.0,\"TryWebSockets\":false,\"ProtocolVersion\":\"1.5\",\"TransportConnectTimeout\":5.0,\"LongPollDelay\":0.0}");
                case "connect" when transport == "longPolling":
                    return new Answer(200, Json, "{\"C\":\"d-0\",\"S\":1,\"M\":[]}");
                case "start":
                    HubStarted.Set();
                    return new Answer(200, Json, "{\"Response\":\"started\"}");
                case "poll":
                    // Waits up to 2 seconds for a pushed message and otherwise returns an empty
                    // frame, after which the client polls again.
                    return new Answer(200, Json, m_hubMessages.TryTake(out var message, 2000) ? message : "{\"C\":\"d-0\",\"M\":[]}");
                default:
                    return new Answer(404, "text/plain", "serverSentEvents and abort are not served");
            }
        }

        /// <summary>
        /// Immutable description of one reply. A null Cookie sends no Set-Cookie header.
        /// </summary>
        public class Answer
        {
            public Answer(int status, string type, string body, string cookie = null)
            {
                Status = status;
                Type = type;
                Body = body;
                Cookie = cookie;
            }

            public int Status { get; }
            public string Type { get; }
            public string Body { get; }
            public string Cookie { get; }
        }

        /// <summary>
        /// Snapshot of one incoming request. The headers are copied into a new collection when the
        /// request is recorded.
        /// </summary>
        public class Recorded
        {
            public Recorded(string method, string name, string query, string contentType, string body, System.Collections.Specialized.NameValueCollection headers)
            {
                Method = method;
                Name = name;
                Query = query;
                ContentType = contentType;
                Body = body;
                Headers = headers;
            }

            public string Method { get; }
            public string Name { get; }
            public string Query { get; }
            public string ContentType { get; }
            public string Body { get; }
            public System.Collections.Specialized.NameValueCollection Headers { get; }
        }
    }
}
