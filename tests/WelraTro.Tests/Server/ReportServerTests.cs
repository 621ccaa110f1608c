/*
 * Runs integration tests against a real report server, started once for this test class on a free
 * loopback port. Each test connects a designer client through the web adapter and signs in with
 * the stored report's token. The fixture starts the server over the data folder beside the test
 * binaries and exposes its single stored report. Because all tests share that server and its
 * store, the execution test resets the report configuration before building its own definition.
 * Each test calls CleanUp on its client at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using WelraTro.Reporting;
using WelraTro.Reporting.Execute;
using WelraTro.Reporting.Report;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Rql;
using WelraTro.ReportDesigner.Shared.Services;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.ReportServer;
using WelraTro.WebAdapter;
using Xunit;

namespace WelraTro.Tests.Server
{
    public sealed class ReportServerFixture : IDisposable
    {
        public ReportServerFixture()
        {
            // Binding to port 0 makes the OS hand out a free port. Stopping the listener right
            // away frees that number so the server can bind it.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var number = ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            Server = new ReportServer.Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), number);
            Server.Start();
            // Single throws unless the store holds exactly one report, so the data folder must
            // contain exactly one.
            Report = Server.Store.Reports.Values.Single();
        }

        public ReportServer.Server Server { get; }
        public StoredReport Report { get; }

        /// <summary>
        /// Builds a new adapter on every call and sets ApiVersion from the server's service info
        /// before any other request. It then asserts that token sign-in succeeds, so a wrong token
        /// fails the test here rather than in a later call.
        /// </summary>
        public IReportDesignerClientService Connect(string token)
        {
            var adapter = new Adapter();
            adapter.Initialize(Server.BaseUrl, "16.0", "1.0");
            var service = adapter.GetService<IReportDesignerClientService>();
            service.ApiVersion = service.GetServiceInfo(new GetServiceInfoRequest { ClientName = "Tests", ClientVersion = "1.0", CompatibilityVersion = "1" }).ReportDesignerApiVersion;
            Assert.True(service.AuthenticateByTokenAsync(token).Result.IsAuthenticated);
            return service;
        }

        /// <summary>
        /// xUnit disposes the class fixture after the last test of the class, which shuts the
        /// shared server down.
        /// </summary>
        public void Dispose() => Server.Dispose();
    }

    public class ReportServerTests : IClassFixture<ReportServerFixture>
    {
        private readonly ReportServerFixture m_fixture;
        private readonly string m_reportId;

        public ReportServerTests(ReportServerFixture fixture)
        {
            m_fixture = fixture;
            m_reportId = fixture.Report.Id.ToString();
        }

        [Fact]
        public void SignedInClientGetsMetaInfoLookupAndConfiguration()
        {
            var service = m_fixture.Connect(m_fixture.Report.Token);
            // Walks the chain from the only integration model to its only connection. The report
            // is then configured with that connection's last company, and the metadata and lookup
            // calls below answer for that company.
            var connection = service.GetSystemConnectionsAsync(service.GetIntegrationModels().Models.Single().IntegrationName).Result.Connections.Single();
            service.SetConfiguration(m_reportId, connection.Id, service.GetCompanies(connection.Id).Companies.Last().Id);
            var config = service.GetConfigurationInfo(m_reportId);
            var meta = service.GetMetaInfoAsync(m_reportId, m_fixture.Report.Definition.PrimaryModelId, "en", MetaInfoTypes.All).Result;
            // The index is built before dotted-name lookups such as GetModuleInfo("Ledger.Amount")
            // below.
            meta.BuildIndex();
            var lookup = service.GetLookup(m_reportId, meta.ModelId, "Account.Code", "Revenue");

            Assert.True(config.IsConfigured);
            // "C02" is the id of the last company that the server's data returns for the
            // connection.
            Assert.Equal("C02", meta.Company);
            Assert.True(meta.GetModuleInfo("Ledger.Amount").IsMeasure);
            Assert.Equal(new[] { "4000", "4100" }, lookup.Rows.Select(r => r[0].ToString()));
            Assert.True(service.IsLoggedIn());
            service.CleanUp();
        }

        [Fact]
        public void ExecutedReportReportsStatusOverSignalRAndSumsTheFacts()
        {
            var service = m_fixture.Connect(m_fixture.Report.Token);
            // Clears any configuration left by other tests sharing the server.
            service.ResetConfiguration(m_reportId);
            var definition = new ReportDefinition(m_fixture.Report.Id);
            var item = new DefinitionItem(new ItemBounds(DefinitionItemType.Row, 3, 1, 1)) { Expand = true };
            // Filters Period.Code by the {@Period} placeholder, which is bound from the request's
            // ParameterValueCollection ("Period" below).
            var selection = new SelectionElement("Period", "Code", RqlOperator.Equal, "{@Period}");
            // Rows are grouped by Account.Type, and Ledger.Amount is summed within each group.
            selection.Columns.Add(new ResultAttribute("Account", "Type", RqlAggregation.Group));
            selection.Columns.Add(new ResultAttribute("Ledger", "Amount", RqlAggregation.Sum));
            item.Elements.Add(selection);
            var layout = new LayoutDefinition();
            layout.Add(item);
            definition.Excel.Add(new ExcelMapping("Report", new Mapping(layout)));
            // Receives the status passed to the status callback. TrySetResult keeps only the first
            // one and ignores later calls.
            var status = new TaskCompletionSource<ExecuteReportStatusResult>();
            Thread.Sleep(1000);

            var jobId = service.ExecuteReportAsync(new ExecuteReportRequest { ReportDefinition = definition, ParameterValueCollection = new ParameterValueCollection(new ParameterValue("Period", "2024-02")) },
                r => { }, (s, c, t) => status.TrySetResult(s), CancellationToken.None).Result;
            // Waits up to 20 seconds for the status callback before reading the result.
            Assert.True(status.Task.Wait(20000));
            var block = service.GetExecuteReportResultAsync(jobId, CancellationToken.None).Result.Instances.Single().DataBlocks.Single();

            Assert.Equal(jobId, status.Task.Result.JobId);
            Assert.Equal("finished", status.Task.Result.Status);
            Assert.True(block.ExpandRows);
            // For the requested period the facts sum to 15158 for Expense and 26315 for Revenue,
            // and the rows arrive in that order.
            Assert.Equal(new object[] { "Expense", 15158m }, (object[])block.Values[0]);
            Assert.Equal(new object[] { "Revenue", 26315m }, (object[])block.Values[1]);
            service.CleanUp();
        }

        [Fact]
        public void ImportedReportGetsALaunchLink()
        {
            var service = m_fixture.Connect(m_fixture.Report.Token);
            // Re-imports the stored report's own bytes under a new name.
            var result = service.ImportReport(new ImportReportArguments { Name = "Imported", Type = "xlsx", ImportData = m_fixture.Report.Data });

            Assert.False(result.ItemAlreadyExist);
            // The store must hold a launch link that starts with the scheme prefix plus this
            // server's base URL and carries the new report id followed by an authenticationtoken
            // parameter.
            Assert.Contains(m_fixture.Server.Store.LaunchLinks(), l => l.StartsWith("solrodor-launch:report:" + m_fixture.Server.BaseUrl) && l.Contains("?id=" + result.ReportId + "&authenticationtoken="));
            service.CleanUp();
        }

        [Fact]
        public void WrongTokenIsRefused()
        {
            // Builds the client by hand rather than through Connect, because Connect asserts that
            // sign-in succeeds.
            var adapter = new Adapter();
            adapter.Initialize(m_fixture.Server.BaseUrl, "16.0", "1.0");
            var service = adapter.GetService<IReportDesignerClientService>();

            Assert.False(service.AuthenticateByTokenAsync("not-a-token").Result.IsAuthenticated);
            Assert.False(service.IsLoggedIn());
            // Once sign-in is refused, a service call fails with WebResponseException.
            Assert.Throws<WebResponseException>(() => service.GetIntegrationModels());
        }
    }
}
