// Stand-in for the portal's SignalR 2 endpoint (hub ReportExecutionHub): negotiate, connect, start, abort over serverSentEvents or longPolling.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelraTro.ReportServer
{
    internal class Hub
    {
        public const string HubName = "ReportExecutionHub";
        private static readonly TimeSpan KeepAlive = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan PollTimeout = TimeSpan.FromSeconds(20);
        private readonly Store m_store;
        private readonly ConcurrentDictionary<string, Connection> m_connections = new ConcurrentDictionary<string, Connection>();
        private long m_messageId;

        private class Connection
        {
            public string Id;
            public Session Session;
            public readonly BlockingCollection<JObject> Queue = new BlockingCollection<JObject>();
            public volatile bool Closed;
            // Bumped by each connect or reconnect: a transport the client gave up on (e.g. server-sent events that were not up in time) stops and takes no more messages.
            public volatile int Transport;
        }

        public Hub(Store store)
        {
            m_store = store;
        }

        public void Send(Session session, string method, object argument)
        {
            var message = new JObject(new JProperty("H", HubName), new JProperty("M", method), new JProperty("A", new JArray(JToken.FromObject(argument))));
            foreach (var c in m_connections.Values.Where(c => c.Session == session && !c.Closed))
            {
                try { c.Queue.Add(message); }
                catch (InvalidOperationException) { }
            }
        }

        private string Frame(params JObject[] messages) =>
            new JObject(new JProperty("C", "d-" + Interlocked.Increment(ref m_messageId)), new JProperty("M", new JArray(messages))).ToString(Formatting.None);

        public void Handle(HttpListenerContext ctx, string action)
        {
            var session = m_store.FindSession(ctx.Request.Cookies[Server.CookieName]?.Value) ?? throw new HttpError(HttpStatusCode.Unauthorized, "Not signed in.");
            if (action == "negotiate")
            {
                CheckHub(ctx);
                var connection = new Connection { Id = Guid.NewGuid().ToString(), Session = session };
                m_connections[connection.Id] = connection;
                // Negotiate always sends TryWebSockets false and the bare connection id as
                // ConnectionToken here, whereas SignalR 2 offers WebSockets where the host
                // supports them and issues a protected token that also carries the user name.
                Http.Write(ctx, HttpStatusCode.OK, "application/json; charset=utf-8", JsonConvert.SerializeObject(new
                {
                    Url = "/signalr", ConnectionToken = connection.Id, ConnectionId = connection.Id, KeepAliveTimeout = KeepAlive.TotalSeconds * 2,
                    DisconnectTimeout = 30.0, ConnectionTimeout = 110.0, TryWebSockets = false, ProtocolVersion = Http.Query(ctx, "clientProtocol", false) ?? "1.5",
                    TransportConnectTimeout = 5.0, LongPollDelay = 0.0
                }));
                return;
            }
            var token = Http.Query(ctx, "connectionToken");
            if (!m_connections.TryGetValue(token, out var c) || c.Session != session)
                throw new HttpError(HttpStatusCode.Forbidden, "Unknown connection.");
            var transport = Http.Query(ctx, "transport");
            switch (action)
            {
                case "connect":
                case "reconnect":
                    CheckHub(ctx);
                    c.Transport++;
                    var init = action == "connect" ? new JObject(new JProperty("C", "d-" + Interlocked.Increment(ref m_messageId)), new JProperty("S", 1), new JProperty("M", new JArray())).ToString(Formatting.None) : null;
                    if (transport == "serverSentEvents")
                        Stream(ctx, c, init);
                    else if (transport == "longPolling")
                        Http.Write(ctx, HttpStatusCode.OK, "application/json; charset=utf-8", init ?? Poll(c));
                    else
                        throw new HttpError(HttpStatusCode.BadRequest, "Transport " + transport + " is not supported.");
                    break;
                case "poll":
                    Http.Write(ctx, HttpStatusCode.OK, "application/json; charset=utf-8", Poll(c));
                    break;
                case "start":
                    Http.Write(ctx, HttpStatusCode.OK, "application/json; charset=utf-8", "{\"Response\":\"started\"}");
                    break;
                case "abort":
                    c.Closed = true;
                    c.Queue.CompleteAdding();
                    m_connections.TryRemove(c.Id, out _);
                    Http.Write(ctx, HttpStatusCode.OK, "text/plain", string.Empty);
                    break;
                case "send":
                    throw new HttpError(HttpStatusCode.BadRequest, HubName + " has no methods a client can call.");
                // A ping request lands here and gets 404, whereas a SignalR 2 server answers
                // /signalr/ping with a pong response.
                default:
                    throw new HttpError(HttpStatusCode.NotFound, "Unknown SignalR request " + action + ".");
            }
        }

        private static void CheckHub(HttpListenerContext ctx)
        {
            var data = Http.Query(ctx, "connectionData", false);
            if (data == null || !JArray.Parse(data).Any(h => string.Equals((string)(h["Name"] ?? h["name"]), HubName, StringComparison.OrdinalIgnoreCase)))
                throw new HttpError(HttpStatusCode.BadRequest, "Only hub " + HubName + " is served here.");
        }

        private string Poll(Connection c)
        {
            if (!c.Closed && c.Queue.TryTake(out var first, PollTimeout))
            {
                var messages = new[] { first }.Concat(Drain(c)).ToArray();
                return Frame(messages);
            }
            return Frame();
        }

        private static System.Collections.Generic.IEnumerable<JObject> Drain(Connection c)
        {
            while (c.Queue.TryTake(out var more))
                yield return more;
        }

        private void Stream(HttpListenerContext ctx, Connection c, string init)
        {
            var response = ctx.Response;
            response.StatusCode = 200;
            response.ContentType = "text/event-stream";
            response.SendChunked = true;
            response.Headers["Cache-Control"] = "no-cache";
            var output = response.OutputStream;
            void Event(string data)
            {
                var bytes = Encoding.UTF8.GetBytes("data: " + data + "\n\n");
                output.Write(bytes, 0, bytes.Length);
                output.Flush();
            }
            var transport = c.Transport;
            try
            {
                Event("initialized");
                if (init != null)
                    Event(init);
                while (!c.Closed && transport == c.Transport)
                {
                    if (c.Queue.TryTake(out var message, KeepAlive))
                    {
                        if (transport != c.Transport)
                        {
                            c.Queue.Add(message);
                            break;
                        }
                        Event(Frame(new[] { message }.Concat(Drain(c)).ToArray()));
                    }
                    else if (!c.Closed)
                        Event("{}");
                }
            }
            catch (Exception) when (transport == c.Transport)
            {
                c.Closed = true;
                m_connections.TryRemove(c.Id, out _);
            }
            catch (Exception)
            {
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }
    }
}
