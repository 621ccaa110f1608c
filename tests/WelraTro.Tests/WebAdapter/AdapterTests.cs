/*
 * Drives the web adapter's client service against FakeReportServer, a local HTTP server that
 * answers by route name and records every request. Connect wires the sign-in and keep-alive routes
 * and returns the service from a freshly initialised Adapter. Each test then adds the routes it
 * needs, calls the service and inspects the recorded requests. The tests cover query strings and
 * version headers, JSON bodies for sync and async calls, error answers in JSON, XML or other
 * content, the session cookie kept after token sign-in, repeated keep-alive pings, and status
 * pushed over SignalR.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using WelraTro.Controls.Configuration;
using WelraTro.ReportDesigner.Shared.Services;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;
using WelraTro.Reporting;
using WelraTro.Reporting.Execute;
using WelraTro.Reporting.Report.Instance;
using WelraTro.WebAdapter;
using Xunit;

namespace WelraTro.Tests.WebAdapter
{
    public class AdapterTests
    {
        /// <summary>
        /// The authenticatebytoken answer carries the given ping interval and sets the session
        /// cookie, and keepalive answers a fixed version. Initialize passes the server URL and the
        /// two version strings that later appear as request headers.
        /// </summary>
        private static IReportDesignerClientService Connect(FakeReportServer server, int pingInterval = 0, string cookie = "s1")
        {
            server.Routes["authenticatebytoken"] = _ => new FakeReportServer.Answer(200, FakeReportServer.Json,
                "{\"IsAuthenticated\":true,\"RecommendedPingInterval\":" + pingInterval + "}", cookie);
            server.Routes["keepalive"] = _ => new FakeReportServer.Answer(200, FakeReportServer.Json, "{\"Version\":\"1\"}");
            var adapter = new Adapter();
            adapter.Initialize(server.Url, "16.0", "2.1");
            return adapter.GetService<IReportDesignerClientService>();
        }

        [Fact]
        public void AdapterHandsOutOneServiceForAllThreeInterfaces()
        {
            var adapter = new Adapter();
            adapter.Initialize("http://127.0.0.1:1/", "16.0", "2.1");

            var designer = adapter.GetService<IReportDesignerClientService>();

            Assert.NotNull(designer);
            // All three designer interfaces resolve to the same instance, and asking for the
            // adapter interface itself throws NotSupportedException.
            Assert.Same(designer, adapter.GetService<IExpressionManagementService>());
            Assert.Same(designer, adapter.GetService<IKpiManagementService>());
            Assert.Throws<NotSupportedException>(() => adapter.GetService<IServiceAdapter>());
        }

        [Fact]
        public void GetSendsQueryParametersAndVersionHeaders()
        {
            using var server = new FakeReportServer();
            server.Routes["serviceinfo"] = _ => new FakeReportServer.Answer(200, FakeReportServer.Json, "{\"ReportDesignerApiVersion\":2,\"Status\":1,\"ServiceName\":\"Portal\"}");

            var info = Connect(server).GetServiceInfo(new GetServiceInfoRequest { ClientName = "Excel", ClientVersion = "2.1", CompatibilityVersion = "7" });

            var sent = server.Requests.Single();
            Assert.Equal(("Portal", 2, ServiceStatus.Running), (info.ServiceName, info.ReportDesignerApiVersion, info.Status));
            // Request properties become camel-case query parameters on a GET, and the numeric
            // Status 1 reads as Running.
            Assert.Equal(("GET", "?clientName=Excel&clientVersion=2.1&compatibilityVersion=7"), (sent.Method, sent.Query));
            Assert.Equal(("16.0", "2.1"), (sent.Headers["LOG_AI_Excel-Version"], sent.Headers["LOG_AI_Report-Designer-Version"]));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task LookupPostsItsArgumentsAsOneJsonObject(bool async)
        {
            using var server = new FakeReportServer();
            server.Routes["getlookup"] = _ => new FakeReportServer.Answer(200, FakeReportServer.Json, "{\"Columns\":[{\"Name\":\"Code\"}],\"Rows\":[[\"A\"],[\"B\"]]}");
            var service = Connect(server);
            service.ApiVersion = 2;

            // Both the sync and the async form must send one POST whose JSON body holds the
            // arguments, including DimensionAttribute.
            var result = async ? await service.GetLookupAsync("r1", Guid.Empty, "Account.Code", "A*") : service.GetLookup("r1", Guid.Empty, "Account.Code", "A*");

            var sent = server.Requests.Single();
            Assert.Equal(new[] { "A", "B" }, result.Rows.Select(r => r[0]));
            Assert.Equal(("POST", "application/json"), (sent.Method, sent.ContentType.Split(';')[0]));
            Assert.Equal("Account.Code", (string)Newtonsoft.Json.Linq.JObject.Parse(sent.Body)["DimensionAttribute"]);
        }

        /// <summary>
        /// ErrorInfoMessage comes from ErrorInfo.Message in a JSON or XML error body. An answer in
        /// an unexpected content type fails too, even with status 200, and carries the raw body as
        /// its message.
        /// </summary>
        [Theory]
        [InlineData(500, "application/json", "{\"ServerTime\":\"2024-05-01T10:00:00Z\",\"ErrorInfo\":{\"Message\":\"Model missing\",\"ExceptionType\":\"KeyNotFoundException\"}}", "Model missing")]
        [InlineData(404, "application/xml", "<ErrorAlert><ServerTime>2024-05-01T10:00:00</ServerTime><ErrorInfo><Message>No report</Message></ErrorInfo></ErrorAlert>", "No report")]
        [InlineData(200, "text/html", "<html>Sign in</html>", "<html>Sign in</html>")]
        public void UnexpectedAnswerCarriesTheServersMessage(int status, string type, string body, string message)
        {
            using var server = new FakeReportServer();
            server.Routes["getconfiguration"] = _ => new FakeReportServer.Answer(status, type, body);

            var ex = Assert.Throws<WebResponseException>(() => Connect(server).GetConfigurationInfo("r1"));

            Assert.Equal((HttpStatusCode)status, ex.StatusCode);
            Assert.Equal(message, ex.ErrorInfoMessage);
        }

        [Fact]
        public void AVoidPostThatTheServerRefusesThrows()
        {
            using var server = new FakeReportServer();
            server.Routes["setconfiguration"] = _ => new FakeReportServer.Answer(400, FakeReportServer.Json, "{\"ServerTime\":\"2024-05-01T10:00:00Z\",\"ErrorInfo\":{\"Message\":\"Unknown company\"}}");

            // A call that returns nothing still throws on a 400 answer and reports the server's
            // message.
            var ex = Assert.Throws<WebResponseException>(() => Connect(server).SetConfiguration("r1", Guid.Empty, "C9"));

            Assert.Equal((HttpStatusCode.BadRequest, "Unknown company"), (ex.StatusCode, ex.ErrorInfoMessage));
        }

        [Fact]
        public async Task TokenSignInKeepsTheSessionCookieForLaterCalls()
        {
            using var server = new FakeReportServer();
            server.Routes["licenses"] = _ => new FakeReportServer.Answer(200, FakeReportServer.Json, "{}");
            // The cookie value abc, set by the sign-in answer, must come back as the
            // .AspNet.Cookies header on later calls, while the token travels as a query parameter.
            var service = Connect(server, cookie: "abc");

            var result = await service.AuthenticateByTokenAsync("token-1");
            service.GetLicenses("t", "u", "c");

            Assert.True(result.IsAuthenticated);
            Assert.Contains("authenticationToken=token-1", server.Requests.First().Query);
            Assert.Equal(".AspNet.Cookies=abc", server.Requests.Single(r => r.Name == "licenses").Headers["Cookie"]);
            Assert.True(service.IsLoggedIn());
            service.CleanUp();
        }

        [Fact]
        public async Task KeepAliveIsRearmedAfterEachPing()
        {
            using var server = new FakeReportServer();
            // A ping interval of 1 from sign-in makes the service call keepalive. Waiting up to
            // ten seconds for a second ping shows the timer is armed again after the first.
            var service = Connect(server, pingInterval: 1);

            await service.AuthenticateByTokenAsync("token-1");
            var deadline = DateTime.Now.AddSeconds(10);
            while (server.Requests.Count(r => r.Name == "keepalive") < 2 && DateTime.Now < deadline)
                await Task.Delay(100);
            service.CleanUp();

            Assert.True(server.Requests.Count(r => r.Name == "keepalive") >= 2);
        }

        [Fact]
        public async Task ExecutionStatusArrivesOverSignalR()
        {
            using var server = new FakeReportServer();
            var jobId = Guid.NewGuid();
            // The route pushes the Finished status over the hub before it answers with the job id,
            // so the status may arrive before ExecuteReportAsync returns. The callback completes a
            // TaskCompletionSource, which catches it either way.
            server.Routes["executereport"] = _ =>
            {
                server.Push("ReportDesignerStatusUpdate", new ExecuteReportStatusResult { JobId = jobId, Status = "Finished" });
                return new FakeReportServer.Answer(200, "application/xml", "<guid>" + jobId + "</guid>");
            };
            var service = Connect(server);
            await service.AuthenticateByTokenAsync("token-1");
            // Waiting for HubStarted makes sure the client's hub connection is up before any
            // status is pushed.
            Assert.True(server.HubStarted.Wait(TimeSpan.FromSeconds(15)));
            var status = new TaskCompletionSource<ExecuteReportStatusResult>();

            var started = await service.ExecuteReportAsync(new ExecuteReportRequest(), _ => { }, (s, _, _) => status.TrySetResult(s), CancellationToken.None);

            Assert.Equal(jobId, started);
            Assert.Same(status.Task, await Task.WhenAny(status.Task, Task.Delay(15000)));
            Assert.Equal((jobId, "Finished"), (status.Task.Result.JobId, status.Task.Result.Status));
            // The report request itself is sent as XML.
            Assert.StartsWith("<ExecuteReportRequest", server.Requests.Single(r => r.Name == "executereport").Body);
            service.CleanUp();
        }

        [Fact]
        public async Task RunBeforeSignInGetsTheServersRefusal()
        {
            using var server = new FakeReportServer();
            server.Routes["executereport"] = _ => new FakeReportServer.Answer(401, "text/plain", "Not signed in.");

            var ex = await Assert.ThrowsAsync<WebResponseException>(() => Connect(server).ExecuteReportAsync(new ExecuteReportRequest(), null, null, CancellationToken.None));

            // Without sign-in the server answers 401, and the async call faults with a
            // WebResponseException carrying that status.
            Assert.Equal(HttpStatusCode.Unauthorized, ex.StatusCode);
        }
    }
}
