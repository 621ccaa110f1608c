// Stand-in for the reporting portal's report designer web API (sign-in, report files, meta data, report runs, SignalR status).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WelraTro.Toolkit;

namespace WelraTro.ReportServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            var dataDir = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            var server = new Server(dataDir, port);
            server.Start();
            foreach (var link in server.Store.LaunchLinks())
                Console.WriteLine(link);
            Console.WriteLine("Listening on " + server.BaseUrl + " (Ctrl+C to stop)");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }

    public sealed class Server : IDisposable
    {
        public const string CookieName = ".AspNet.Cookies";
        public const string DownloadPath = "reportdesigner/download";
        private readonly HttpListener m_listener = new HttpListener();

        public Server(string dataDir, int port)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            Store = new Store(dataDir, BaseUrl);
            Hub = new Hub(Store);
            Api = new Api(Store, Hub);
            m_listener.Prefixes.Add(BaseUrl);
        }

        public string BaseUrl { get; }
        public Store Store { get; }
        internal Hub Hub { get; }
        internal Api Api { get; }

        public void Start()
        {
            m_listener.Start();
            Task.Run(async () =>
            {
                while (m_listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await m_listener.GetContextAsync(); }
                    catch { break; }
                    // Each request on a thread of its own: event streams and polls wait for messages, and pool threads they held would starve the client's own work.
                    new System.Threading.Thread(() => Handle(ctx)) { IsBackground = true }.Start();
                }
            });
        }

        public void Dispose()
        {
            m_listener.Close();
        }

        private void Handle(HttpListenerContext ctx)
        {
            // Each answer closes its connection: Mono's HttpWebRequest otherwise reuses a kept-alive connection the listener has dropped (ReceiveFailure).
            ctx.Response.KeepAlive = false;
            var path = ctx.Request.Url.AbsolutePath.Trim('/');
            try
            {
                if (path.StartsWith("signalr", StringComparison.OrdinalIgnoreCase))
                    Hub.Handle(ctx, path.Substring(7).Trim('/').ToLowerInvariant());
                else if (path.StartsWith("api/reportdesigner/", StringComparison.OrdinalIgnoreCase))
                    Api.Handle(ctx, path.Substring(19));
                else if (path.Equals(DownloadPath, StringComparison.OrdinalIgnoreCase))
                    Api.Download(ctx);
                else
                    Http.Error(ctx, HttpStatusCode.NotFound, "No such resource: /" + path);
            }
            catch (HttpError ex)
            {
                Http.Error(ctx, ex.Status, ex.Message);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                Http.Error(ctx, HttpStatusCode.InternalServerError, ex.Message, ex);
            }
        }
    }

    public class HttpError : Exception
    {
        public HttpError(HttpStatusCode status, string message) : base(message)
        {
            Status = status;
        }

        public HttpStatusCode Status { get; }
    }

    internal static class Http
    {
        public static readonly JsonSerializerSettings Json = new JsonSerializerSettings { Converters = { new Newtonsoft.Json.Converters.VersionConverter() } };

        public static bool WantsXml(HttpListenerContext ctx)
        {
            var accept = ctx.Request.Headers["Accept"] ?? string.Empty;
            return accept.Contains("xml") && !accept.Contains("json");
        }

        public static void Reply(HttpListenerContext ctx, object value, Type type = null)
        {
            if (WantsXml(ctx))
                Write(ctx, HttpStatusCode.OK, "application/xml; charset=utf-8", XmlUtils.SerializeToString(value, type ?? value.GetType(), true, false));
            else
                Write(ctx, HttpStatusCode.OK, "application/json; charset=utf-8", JsonConvert.SerializeObject(value, Json));
        }

        public static void Error(HttpListenerContext ctx, HttpStatusCode status, string message, Exception ex = null)
        {
            var body = new
            {
                ServerTime = DateTime.Now,
                Heading = status.ToString(),
                ErrorInfo = new { ExceptionType = ex?.GetType().FullName ?? status.ToString(), Message = message, StackTrace = ex?.StackTrace }
            };
            try { Write(ctx, status, "application/json; charset=utf-8", JsonConvert.SerializeObject(body)); }
            catch (Exception) { }
        }

        public static void Write(HttpListenerContext ctx, HttpStatusCode status, string contentType, string text)
        {
            Write(ctx, status, contentType, Encoding.UTF8.GetBytes(text));
        }

        public static void Write(HttpListenerContext ctx, HttpStatusCode status, string contentType, byte[] bytes)
        {
            var r = ctx.Response;
            r.StatusCode = (int)status;
            r.ContentType = contentType;
            r.ContentLength64 = bytes.Length;
            r.OutputStream.Write(bytes, 0, bytes.Length);
            r.Close();
        }

        public static T Body<T>(HttpListenerContext ctx)
        {
            string text;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                text = reader.ReadToEnd();
            if (string.IsNullOrWhiteSpace(text))
                throw new HttpError(HttpStatusCode.BadRequest, "The request has no body.");
            return text.TrimStart().StartsWith("<") ? XmlUtils.DeserializeFromString<T>(text) : JsonConvert.DeserializeObject<T>(text, Json);
        }

        public static string Query(HttpListenerContext ctx, string name, bool required = true)
        {
            var value = ctx.Request.QueryString[name];
            if (required && string.IsNullOrEmpty(value))
                throw new HttpError(HttpStatusCode.BadRequest, "Missing query parameter '" + name + "'.");
            return value;
        }

        public static Guid QueryGuid(HttpListenerContext ctx, string name)
        {
            if (!Guid.TryParse(Query(ctx, name), out var id))
                throw new HttpError(HttpStatusCode.BadRequest, "'" + name + "' is not a valid id.");
            return id;
        }
    }
}
