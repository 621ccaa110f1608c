// Stand-in for the reporting portal's storage: sample model and fact table, stored reports, sign-in tokens, sessions, jobs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Toolkit;

namespace WelraTro.ReportServer
{
    public class Dim
    {
        public string Name, DisplayName, Key, Role;
        public List<(string Name, string DisplayName, bool Number)> Attributes = new List<(string, string, bool)>();
        public List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
        public Dictionary<string, Dictionary<string, object>> ByKey = new Dictionary<string, Dictionary<string, object>>();
        public string TreeOf;
        public Dictionary<string, string> Parent = new Dictionary<string, string>();
    }

    public class StoredReport
    {
        public Guid Id;
        public string FileName;
        public byte[] Data;
        public ReportDefinition Definition;
        public string Token;
    }

    public class Session
    {
        public string Id;
        public string User;
        public DateTime LastSeen = DateTime.UtcNow;
    }

    public class Job
    {
        public Guid Id = Guid.NewGuid();
        public Session Session;
        public volatile bool Cancelled;
        public volatile bool Finished;
        public object Result;
        public string Error;
        public string Sql;
        public List<ReportDesigner.Shared.ViewModels.Api.StorageLogRow> Log = new List<ReportDesigner.Shared.ViewModels.Api.StorageLogRow>();
    }

    public class Store
    {
        public static readonly TimeSpan SessionTimeout = TimeSpan.FromMinutes(20);
        private readonly string m_baseUrl;

        public Store(string dataDir, string baseUrl)
        {
            m_baseUrl = baseUrl;
            var model = XElement.Load(Path.Combine(dataDir, "model.xml"));
            ModelId = (Guid)model.Attribute("Id");
            ModelName = (string)model.Attribute("Name");
            IntegrationName = (string)model.Attribute("IntegrationName");
            ModelVersion = (string)model.Attribute("Version");
            ModelDescription = (string)model.Attribute("Description");
            var connection = model.Element("Connection");
            ConnectionId = (Guid)connection.Attribute("Id");
            ConnectionName = (string)connection.Attribute("Name");
            Companies = connection.Elements("Company").ToDictionary(c => (string)c.Attribute("Id"), c => (string)c.Attribute("Name"));
            foreach (var d in model.Elements("Dimension"))
                Dims.Add(LoadDimension(d));
            foreach (var t in model.Elements("Tree"))
                Dims.Add(LoadTree(t));
            var fact = model.Element("Fact");
            FactName = (string)fact.Attribute("Name");
            FactDisplayName = (string)fact.Attribute("DisplayName");
            Measures = fact.Elements("Measure").Select(m => ((string)m.Attribute("Name"), (string)m.Attribute("DisplayName"))).ToList();
            foreach (var r in fact.Elements("Row"))
                Facts.Add(r.Attributes().ToDictionary(a => a.Name.LocalName, a => IsMeasure(a.Name.LocalName) ? (object)Number(a.Value) : a.Value));
            var reportDir = Path.Combine(dataDir, "reports");
            if (Directory.Exists(reportDir))
                foreach (var file in Directory.GetFiles(reportDir).OrderBy(f => f))
                    AddReport(Path.GetFileName(file), File.ReadAllBytes(file), null);
        }

        public Guid ModelId { get; }
        public string ModelName { get; }
        public string IntegrationName { get; }
        public string ModelVersion { get; }
        public string ModelDescription { get; }
        public Guid ConnectionId { get; }
        public string ConnectionName { get; }
        public Dictionary<string, string> Companies { get; }
        public List<Dim> Dims { get; } = new List<Dim>();
        public string FactName { get; }
        public string FactDisplayName { get; }
        public List<(string Name, string DisplayName)> Measures { get; }
        public List<Dictionary<string, object>> Facts { get; } = new List<Dictionary<string, object>>();
        public object Lock { get; } = new object();

        public ConcurrentDictionary<Guid, StoredReport> Reports { get; } = new ConcurrentDictionary<Guid, StoredReport>();
        public ConcurrentDictionary<string, Session> Sessions { get; } = new ConcurrentDictionary<string, Session>();
        public ConcurrentDictionary<string, (Guid ConnectionId, string CompanyId)> Configurations { get; } = new ConcurrentDictionary<string, (Guid, string)>();
        public ConcurrentDictionary<Guid, Job> Jobs { get; } = new ConcurrentDictionary<Guid, Job>();
        public ConcurrentDictionary<Guid, ExpressionSetInfo> ExpressionSets { get; } = new ConcurrentDictionary<Guid, ExpressionSetInfo>();
        public ConcurrentDictionary<Guid, KpiSetInfo> KpiSets { get; } = new ConcurrentDictionary<Guid, KpiSetInfo>();

        public bool IsMeasure(string name) => Measures.Any(m => m.Name == name);

        public Dim FindDim(string name) => Dims.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));

        public static decimal Number(string text) => decimal.Parse(text, NumberStyles.Number, CultureInfo.InvariantCulture);

        private static Dim LoadDimension(XElement d)
        {
            var dim = new Dim { Name = (string)d.Attribute("Name"), DisplayName = (string)d.Attribute("DisplayName"), Key = (string)d.Attribute("Key"), Role = (string)d.Attribute("Role") };
            dim.Attributes = d.Elements("Attribute").Select(a => ((string)a.Attribute("Name"), (string)a.Attribute("DisplayName"), (string)a.Attribute("DataType") == "Number")).ToList();
            foreach (var r in d.Elements("Row"))
            {
                var row = dim.Attributes.ToDictionary(a => a.Name, a => r.Attribute(a.Name) == null ? null : a.Number ? (object)Number(r.Attribute(a.Name).Value) : r.Attribute(a.Name).Value);
                dim.Rows.Add(row);
                dim.ByKey[Convert.ToString(row[dim.Key], CultureInfo.InvariantCulture)] = row;
            }
            return dim;
        }

        private Dim LoadTree(XElement t)
        {
            var name = (string)t.Attribute("Name");
            var tree = new Dim { Name = name, DisplayName = (string)t.Attribute("DisplayName"), Key = "Id", TreeOf = (string)t.Attribute("Dimension") };
            tree.Attributes = TreeAttributes.Select(a => (a, a, a == "LevelNo" || a == "SequenceNo")).ToList();
            var source = FindDim(tree.TreeOf);
            void Walk(XElement node, Dictionary<string, object> parent, int level)
            {
                var id = (string)node.Attribute("Id");
                var description = (string)node.Attribute("Description") ?? (source != null && source.ByKey.TryGetValue(id, out var leaf) && leaf.ContainsKey("Name") ? (string)leaf["Name"] : id);
                var row = new Dictionary<string, object>
                {
                    ["Id"] = id, ["Description"] = description, ["LevelNo"] = (decimal)level, ["ParentId"] = parent?["Id"],
                    ["ParentDescription"] = parent?["Description"], ["SequenceNo"] = (decimal)(tree.Rows.Count + 1), ["TreeId"] = name, ["Percentage"] = null
                };
                tree.Rows.Add(row);
                tree.ByKey[id] = row;
                if (parent != null)
                    tree.Parent[id] = (string)parent["Id"];
                foreach (var child in node.Elements("Node"))
                    Walk(child, row, level + 1);
            }
            foreach (var node in t.Elements("Node"))
                Walk(node, null, 1);
            return tree;
        }

        public static readonly string[] TreeAttributes = { "Id", "Description", "LevelNo", "ParentId", "ParentDescription", "SequenceNo", "TreeId", "Percentage" };

        public static string NewToken()
        {
            var bytes = new byte[18];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_');
        }

        public StoredReport AddReport(string fileName, byte[] data, Guid? id)
        {
            var definition = ReadDefinition(data);
            var report = new StoredReport
            {
                Id = id ?? ReadReportId(data) ?? definition?.Id ?? Guid.NewGuid(),
                FileName = fileName,
                Data = data,
                Definition = definition,
                Token = NewToken()
            };
            if (Reports.TryGetValue(report.Id, out var existing))
                report.Token = existing.Token;
            Reports[report.Id] = report;
            return report;
        }

        public string LaunchLink(StoredReport r) =>
            "solrodor-launch:report:" + m_baseUrl + Server.DownloadPath + "?id=" + r.Id + "&authenticationtoken=" + Uri.EscapeDataString(r.Token);

        public IEnumerable<string> LaunchLinks() => Reports.Values.OrderBy(r => r.FileName).Select(LaunchLink);

        private static XElement TryParse(byte[] data)
        {
            try { return XElement.Parse(System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF')); }
            catch (Exception) { return null; }
        }

        private static Guid? ReadReportId(byte[] data)
        {
            var id = TryParse(data)?.Elements("Property").FirstOrDefault(p => (string)p.Attribute("Name") == "ReportID")?.Value;
            return Guid.TryParse(id, out var guid) ? guid : (Guid?)null;
        }

        private static ReportDefinition ReadDefinition(byte[] data)
        {
            var xml = TryParse(data)?.Elements("CustomXmlPart").Select(p => p.Value).FirstOrDefault(x => x.Contains("<ReportDefinition"));
            return xml == null ? null : XmlUtils.DeserializeFromString<ReportDefinition>(xml);
        }

        public Session FindSession(string id)
        {
            if (id == null || !Sessions.TryGetValue(id, out var session))
                return null;
            if (DateTime.UtcNow - session.LastSeen > SessionTimeout)
            {
                Sessions.TryRemove(id, out _);
                return null;
            }
            session.LastSeen = DateTime.UtcNow;
            return session;
        }

        public Session SignIn(string token)
        {
            if (string.IsNullOrEmpty(token) || !Reports.Values.Any(r => r.Token == token))
                return null;
            var session = new Session { Id = NewToken(), User = Environment.UserName };
            Sessions[session.Id] = session;
            return session;
        }
    }
}
