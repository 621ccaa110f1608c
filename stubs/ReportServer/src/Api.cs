// Stand-in for the reporting portal's report designer controller: the api/reportdesigner/ calls and the report download.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using WelraTro.Reporting;
using WelraTro.Reporting.Execute;
using WelraTro.Reporting.Report;
using WelraTro.Reporting.Report.Instance;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Toolkit;

namespace WelraTro.ReportServer
{
    internal class Api
    {
        private readonly Store m_store;
        private readonly Hub m_hub;
        private readonly Engine m_engine;

        public Api(Store store, Hub hub)
        {
            m_store = store;
            m_hub = hub;
            m_engine = new Engine(store);
        }

        private Session RequireSession(HttpListenerContext ctx) =>
            m_store.FindSession(ctx.Request.Cookies[Server.CookieName]?.Value) ?? throw new HttpError(HttpStatusCode.Unauthorized, "Not signed in or the session has expired.");

        private static void SetCookie(HttpListenerContext ctx, Session session) =>
            ctx.Response.AppendHeader("Set-Cookie", Server.CookieName + "=" + session.Id + "; path=/; HttpOnly");

        private AuthenticateResult SignIn(HttpListenerContext ctx, string token)
        {
            var session = m_store.SignIn(token);
            if (session == null)
                return new AuthenticateResult { IsAuthenticated = false, Message = "The authentication token is not valid." };
            SetCookie(ctx, session);
            return new AuthenticateResult
            {
                IsAuthenticated = true, UserId = GuidFor(session.User), Username = session.User, UserDisplayName = session.User, TenantName = m_store.ModelName,
                RecommendedPingInterval = (int)Store.SessionTimeout.TotalSeconds / 4, Licenses = new string[0], BudgetWriteBackEnabled = false
            };
        }

        private static Guid GuidFor(string text) => new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(text)));

        private string CompanyOf(string reportId) => reportId != null && m_store.Configurations.TryGetValue(reportId, out var c) ? c.CompanyId : null;

        private Job NewJob(Session session)
        {
            var job = new Job { Session = session };
            m_store.Jobs[job.Id] = job;
            return job;
        }

        private Job FindJob(HttpListenerContext ctx, Session session)
        {
            var id = Http.QueryGuid(ctx, "jobId");
            if (!m_store.Jobs.TryGetValue(id, out var job) || job.Session != session)
                throw new HttpError(HttpStatusCode.NotFound, "Unknown job " + id + ".");
            return job;
        }

        private Job FinishedJob(HttpListenerContext ctx, Session session)
        {
            var job = FindJob(ctx, session);
            if (!job.Finished)
                throw new HttpError(HttpStatusCode.Conflict, "Job " + job.Id + " has not finished yet.");
            if (job.Error != null || job.Cancelled)
                throw new HttpError(HttpStatusCode.Gone, job.Error ?? "Job " + job.Id + " was cancelled.");
            return job;
        }

        private void RunJob(Job job, Func<object> work, Action<Job> notify)
        {
            Task.Run(async () =>
            {
                await Task.Delay(200);
                try { job.Result = work(); }
                catch (Exception ex) { job.Error = ex.Message; }
                job.Finished = true;
                notify(job);
            });
        }

        public void Download(HttpListenerContext ctx)
        {
            RequireSession(ctx);
            var id = Http.QueryGuid(ctx, "id");
            if (!m_store.Reports.TryGetValue(id, out var report))
                throw new HttpError(HttpStatusCode.NotFound, "Report " + id + " does not exist.");
            ctx.Response.AppendHeader("Content-Disposition", "attachment; filename=\"" + Uri.EscapeDataString(report.FileName) + "\"");
            Http.Write(ctx, HttpStatusCode.OK, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", report.Data);
        }

        public void Handle(HttpListenerContext ctx, string path)
        {
            if (path.StartsWith("authenticate/", StringComparison.OrdinalIgnoreCase))
            {
                var result = SignIn(ctx, Uri.UnescapeDataString(path.Substring(13)));
                if (!result.IsAuthenticated)
                    throw new HttpError(HttpStatusCode.Unauthorized, result.Message);
                Http.Reply(ctx, result);
                return;
            }
            path = path.ToLowerInvariant();
            switch (path)
            {
                case "serviceinfo":
                    Http.Reply(ctx, new GetServiceInfoResult
                    {
                        ReportDesignerApiVersion = 2, Status = ServiceStatus.Enterprise, ServiceName = "Report designer service", ServiceVersion = "1.0",
                        CompatibilityVersion = Http.Query(ctx, "compatibilityVersion", false), ReportDesignerVersion = new Version(1, 0), ReportDesignerUrl = ctx.Request.Url.GetLeftPart(UriPartial.Authority) + "/",
                        Message = "Client " + Http.Query(ctx, "clientName", false) + " " + Http.Query(ctx, "clientVersion", false)
                    });
                    return;
                case "authenticatebytoken":
                    Http.Reply(ctx, SignIn(ctx, Http.Query(ctx, "authenticationToken", false)));
                    return;
            }
            var session = RequireSession(ctx);
            switch (path)
            {
                case "keepalive":
                    Http.Reply(ctx, new KeepAliveResponse { Version = "1.0" });
                    break;
                case "licenses":
                    Http.Reply(ctx, new LicenseResponse { Licenses = new string[0], BudgetWriteBackEnabled = false });
                    break;
                case "integrationmodels":
                    Http.Reply(ctx, new GetIntegrationModelsResult { Models = new List<IntegrationModelInfoViewModel> { new IntegrationModelInfoViewModel { Id = m_store.ModelId, Name = m_store.ModelName, Description = m_store.ModelDescription, IntegrationName = m_store.IntegrationName, Version = m_store.ModelVersion } } });
                    break;
                case "systemconnections":
                    var integration = Http.Query(ctx, "integrationName", false);
                    Http.Reply(ctx, new GetSystemConnectionResult
                    {
                        IntegrationName = integration,
                        Connections = integration == null || integration == m_store.IntegrationName ? new List<SystemConnectionInfoViewModel> { new SystemConnectionInfoViewModel { Id = m_store.ConnectionId, DisplayName = m_store.ConnectionName } } : new List<SystemConnectionInfoViewModel>()
                    });
                    break;
                case "companies":
                    var known = Http.QueryGuid(ctx, "connectionId") == m_store.ConnectionId;
                    Http.Reply(ctx, new GetCompaniesResult { Companies = known ? m_store.Companies.Select(c => new CompanyViewModel { Id = c.Key, DisplayName = c.Value }).ToList() : new List<CompanyViewModel>() });
                    break;
                case "getconfiguration":
                    var reportId = Http.Query(ctx, "reportId");
                    var info = new GetConfigurationInfoResult();
                    if (m_store.Configurations.TryGetValue(reportId, out var config))
                    {
                        info.IntegrationName = m_store.IntegrationName;
                        info.ConnectionId = config.ConnectionId;
                        info.ConnectionName = m_store.ConnectionName;
                        info.CompanyId = config.CompanyId;
                        info.CompanyName = m_store.Companies[config.CompanyId];
                    }
                    Http.Reply(ctx, info);
                    break;
                case "setconfiguration":
                    var companyId = Http.Query(ctx, "companyId");
                    if (Http.QueryGuid(ctx, "connectionId") != m_store.ConnectionId || !m_store.Companies.ContainsKey(companyId))
                        throw new HttpError(HttpStatusCode.BadRequest, "Unknown connection or company.");
                    m_store.Configurations[Http.Query(ctx, "reportId")] = (m_store.ConnectionId, companyId);
                    Http.Reply(ctx, new object());
                    break;
                case "deleteconfiguration":
                    m_store.Configurations.TryRemove(Http.Query(ctx, "reportId"), out _);
                    Http.Reply(ctx, new object());
                    break;
                case "getmetainfo":
                    if (Http.QueryGuid(ctx, "modelId") != m_store.ModelId)
                        throw new HttpError(HttpStatusCode.NotFound, "Unknown model.");
                    var types = (MetaInfoTypes)int.Parse(Http.Query(ctx, "types"));
                    Http.Reply(ctx, m_engine.GetMetaInfo(types, Http.Query(ctx, "modelLanguage", false), CompanyOf(Http.Query(ctx, "reportId", false))));
                    break;
                case "getlookup":
                    var args = ctx.Request.HttpMethod == "GET"
                        ? new LookupArguments { ReportId = Http.Query(ctx, "reportId", false), DimensionAttribute = Http.Query(ctx, "dimensionAttribute"), LookupFilter = Http.Query(ctx, "lookupFilter", false) }
                        : Http.Body<LookupArguments>(ctx);
                    Http.Reply(ctx, m_engine.GetLookup(args.DimensionAttribute, args.LookupFilter, args.ParameterValues));
                    break;
                case "reportinfo":
                    ReportInfo(ctx);
                    break;
                case "candrilldown":
                    Http.Reply(ctx, true);
                    break;
                case "drilldown":
                    var drill = Http.Body<DrillDownRequest>(ctx);
                    Http.Reply(ctx, m_engine.DrillDown(drill, CompanyOf(drill.ReportDefinition?.Id.ToString())));
                    break;
                case "executereport":
                    var request = Http.Body<ExecuteReportRequest>(ctx);
                    if (request?.ReportDefinition == null)
                        throw new HttpError(HttpStatusCode.BadRequest, "The request holds no report definition.");
                    var job = NewJob(session);
                    Http.Reply(ctx, job.Id, typeof(Guid));
                    RunJob(job, () => m_engine.Execute(request.ReportDefinition, request.ParameterValueCollection, CompanyOf(request.ReportDefinition.Id.ToString()), job),
                        j => m_hub.Send(j.Session, "ReportDesignerStatusUpdate", new ExecuteReportStatusResult
                        {
                            JobId = j.Id, Status = j.Cancelled ? "cancelled" : j.Error != null ? "failed" : "finished", Message = j.Error, Details = j.Error == null ? null : "Report " + request.ReportDefinition.Id
                        }));
                    break;
                case "reportexecutionresult":
                    Http.Reply(ctx, FinishedJob(ctx, session).Result, typeof(ExecuteResult));
                    break;
                case "cancelreportexecution":
                    FindJob(ctx, session).Cancelled = true;
                    Http.Reply(ctx, new object());
                    break;
                case "storedata":
                    var store = Http.Body<StoreDataRequest>(ctx);
                    if (store.ConnectionId != m_store.ConnectionId || store.Company == null || !m_store.Companies.ContainsKey(store.Company))
                        throw new HttpError(HttpStatusCode.BadRequest, "Unknown connection or company.");
                    var storeJob = NewJob(session);
                    Http.Reply(ctx, storeJob.Id, typeof(Guid));
                    RunJob(storeJob, () => m_engine.StoreData(store, storeJob),
                        j => m_hub.Send(j.Session, "ReportDesignerStorageUpdate", new StorageStatusResult { JobId = j.Id, Status = j.Error != null ? StorageStatus.Error : StorageStatus.Finished, Message = j.Error ?? ((StoreDataResultSlim)j.Result).Message }));
                    break;
                case "storedataresult":
                    Http.Reply(ctx, FinishedJob(ctx, session).Result, typeof(StoreDataResultSlim));
                    break;
                case "storedataresultsql":
                    var sql = FinishedJob(ctx, session).Sql ?? string.Empty;
                    var max = int.TryParse(Http.Query(ctx, "maxResponseLength", false), out var m) ? m : int.MaxValue;
                    Http.Reply(ctx, new StoreDataSqlResponse { Sql = sql.Length > max ? sql.Substring(0, max) : sql, IsTruncated = sql.Length > max });
                    break;
                case "storedataresultlogrows":
                    var rows = FinishedJob(ctx, session).Log;
                    var maxRows = int.TryParse(Http.Query(ctx, "maxLength", false), out var n) ? n : int.MaxValue;
                    Http.Reply(ctx, new StoreDataLogRowsResponse { Rows = rows.Take(maxRows).ToList(), TotalRows = rows.Count });
                    break;
                case "isjobfinished":
                    Http.Reply(ctx, FindJob(ctx, session).Finished);
                    break;
                case "importreport":
                    Import(ctx, Http.Body<ImportReportArguments>(ctx));
                    break;
                case "savereportdraft":
                    var draft = Http.Body<SaveReportDraftArguments>(ctx);
                    if (!m_store.Reports.TryGetValue(draft.ReportId, out var existing))
                        throw new HttpError(HttpStatusCode.NotFound, "Report " + draft.ReportId + " does not exist.");
                    m_store.AddReport(existing.FileName, draft.ReportData, draft.ReportId);
                    Http.Reply(ctx, new ImportReportResult { ReportId = draft.ReportId, LibraryId = m_store.ModelId, ItemAlreadyExist = true });
                    break;
                case "expressionset/setup":
                    Http.Reply(ctx, new ExpressionSetSetup { ExpressionSets = Collect(new ExpressionSetInfoCollection(), m_store.ExpressionSets.Values.Where(e => Matches(ctx, e.IntegrationName))) });
                    break;
                case "kpiset/setup":
                    Http.Reply(ctx, new KpiSetSetup { KpiSets = Collect(new KpiSetInfoCollection(), m_store.KpiSets.Values.Where(k => Matches(ctx, k.IntegrationName))) });
                    break;
                case "expressionset":
                case "expressionset/delete":
                    Sets(ctx, path, m_store.ExpressionSets, e => e.Id);
                    break;
                case "kpiset":
                case "kpiset/delete":
                    Sets(ctx, path, m_store.KpiSets, k => k.Id);
                    break;
                default:
                    throw new HttpError(HttpStatusCode.NotFound, "Unknown call api/reportdesigner/" + path + ".");
            }
        }

        private static bool Matches(HttpListenerContext ctx, string integrationName)
        {
            var wanted = Http.Query(ctx, "integrationName", false);
            return string.IsNullOrEmpty(wanted) || string.IsNullOrEmpty(integrationName) || wanted == integrationName;
        }

        private static TList Collect<TList, T>(TList list, IEnumerable<T> items) where TList : List<T>
        {
            list.AddRange(items);
            return list;
        }

        private static void Sets<T>(HttpListenerContext ctx, string path, System.Collections.Concurrent.ConcurrentDictionary<Guid, T> sets, Func<T, Guid> id)
        {
            if (path.EndsWith("/delete"))
                sets.TryRemove(Http.QueryGuid(ctx, "id"), out _);
            else if (ctx.Request.HttpMethod == "GET")
            {
                Http.Reply(ctx, sets.TryGetValue(Http.QueryGuid(ctx, "setId"), out var found) ? found : throw new HttpError(HttpStatusCode.NotFound, "Set " + ctx.Request.QueryString["setId"] + " does not exist."));
                return;
            }
            else
            {
                var set = Http.Body<T>(ctx);
                sets[id(set)] = set;
            }
            Http.Reply(ctx, new object());
        }

        private void ReportInfo(HttpListenerContext ctx)
        {
            var id = Http.QueryGuid(ctx, "reportId");
            if (!m_store.Reports.TryGetValue(id, out var report) || report.Definition == null)
                throw new HttpError(HttpStatusCode.NotFound, "Report " + id + " does not exist or holds no definition.");
            var def = report.Definition;
            var company = CompanyOf(id.ToString());
            var values = new ParameterValueCollection(def.Parameters.Select(p => new ParameterValue(p.Name, p.Default)));
            var period = m_store.Dims.FirstOrDefault(d => d.Role == "Period");
            Http.Reply(ctx, new GetReportInfoResult
            {
                Name = def.Title ?? Path.GetFileNameWithoutExtension(report.FileName), Password = def.Header.Password,
                CompanyName = company == null ? null : m_store.Companies[company], TableSourceNames = def.TableSources.Select(t => t.Name).ToArray(),
                Parameters = def.Parameters, ParameterValues = values, ModelId = def.PrimaryModelId, PeriodDimension = period == null ? null : new Reporting.Rql.AttributeInfo(period.Name, period.Key)
            });
        }

        private void Import(HttpListenerContext ctx, ImportReportArguments args)
        {
            if (args.ImportData == null || string.IsNullOrEmpty(args.Name))
                throw new HttpError(HttpStatusCode.BadRequest, "Import needs a name and the report data.");
            var fileName = Path.GetFileName(args.Name);
            if (string.IsNullOrEmpty(Path.GetExtension(fileName)))
                fileName += "." + (string.IsNullOrEmpty(args.Type) ? "xlsx" : args.Type.TrimStart('.'));
            var existing = m_store.Reports.Values.FirstOrDefault(r => string.Equals(r.FileName, fileName, StringComparison.OrdinalIgnoreCase));
            if (existing != null && !args.OverwriteExisting)
            {
                Http.Reply(ctx, new ImportReportResult { ReportId = existing.Id, LibraryId = m_store.ModelId, ItemAlreadyExist = true });
                return;
            }
            var report = m_store.AddReport(fileName, args.ImportData, existing?.Id ?? Guid.NewGuid());
            Console.WriteLine(m_store.LaunchLink(report));
            Http.Reply(ctx, new ImportReportResult { ReportId = report.Id, LibraryId = m_store.ModelId, ItemAlreadyExist = existing != null });
        }
    }
}
