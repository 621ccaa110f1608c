/*
 * Tests report-designer and player services one by one, without the add-in host. They cover how a
 * mapping cell splits a formula into report functions and which axes Excel item bounds take from a
 * range. They also cover when budget entries count as changed, how history settings keep
 * credentials and drop old parameter history, and how the remembered password is stored. The rest
 * cover the OEM title, COM retries, the portal manifest and the content folder. Excel is used
 * through interop, each workbook in a new application, and files go into a fresh temporary folder
 * per call.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using WelraTro.ReportDesigner;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.ReportPlayer;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Excel;
using WelraTro.Reporting.Report.Instance;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace WelraTro.Tests.ReportDesigner
{
    public class RulesTests
    {
        /// <summary>
        /// Each call starts a separate Excel application through interop and returns a new blank
        /// workbook in it.
        /// </summary>
        static Excel.Workbook NewWorkbook() => new Excel.Application().Workbooks.Add();

        /// <summary>
        /// A GUID in "N" format gives each call its own folder name. The folder is not created
        /// here, and the manifest test creates it before saving.
        /// </summary>
        static string TempFile(string name) => Path.Combine(Path.GetTempPath(), "welratro-rules-" + Guid.NewGuid().ToString("N"), name);

        [Fact]
        public void CellFormulasAreSplitIntoTheirReportFunctions()
        {
            var meta = new MetaInfo();
            // An empty meta model with its index built is enough to parse the formula.
            meta.BuildIndex();

            var cell = MappingCell.Create(meta, 4, 2, "=SOLRODORGet(\"Account\",\"Code\")*SOLRODORPar(\"Rate\")+SOLRODORRef($B$2,1)");

            var elements = cell.Elements.ToArray();
            // The three functions are found in formula order, despite the operators between them.
            Assert.Equal(new[] { ExcelFunctionType.Get, ExcelFunctionType.Parameter, ExcelFunctionType.Reference }, elements.Select(e => e.Type).ToArray());
            // The group name joins dimension and attribute with a dot.
            Assert.Equal(("Account", "Code", "Account.Code"), (elements[0].DimensionName, elements[0].Name, elements[0].GroupName));
            Assert.Equal("Rate", elements[1].Name);
            // A reference with the argument 1 gives a row reference to $B$2.
            Assert.Equal(("$B$2", ReferenceType.Row), (elements[2].ReferenceCell, elements[2].ReferenceType));
            // A formula with none of the report functions gives no mapping cell at all.
            Assert.Null(MappingCell.Create(meta, 1, 1, "=SUM(A1:A3)"));
        }

        [Theory]
        [InlineData(DefinitionItemType.Row, 3, 0, 2)]
        [InlineData(DefinitionItemType.Column, 0, 2, 3)]
        [InlineData(DefinitionItemType.Cell, 3, 2, 1)]
        [InlineData(DefinitionItemType.Table, 0, 0, 0)]
        public void ExcelBoundsReadOnlyTheAxesOfTheirType(DefinitionItemType type, int row, int column, int size)
        {
            // B3:D4 spans rows 3 to 4 and columns 2 to 4.
            var range = ((Excel.Worksheet)NewWorkbook().Worksheets[1]).Range["B3:D4"];

            var bounds = new ExcelItemBounds(type, range);

            // A row item takes row 3 and a size of 2 rows, and a column item takes column 2 and a
            // size of 3 columns. A cell item takes both with size 1, and a table item reads no
            // axis. All four count as valid.
            Assert.Equal((row, column, size, true), (bounds.Row, bounds.Column, bounds.Size, bounds.IsValid));
            // The bounds cannot be changed after construction.
            Assert.Throws<InvalidOperationException>(() => bounds.Row = 1);
        }

        [Fact]
        public void BudgetReportsEntriesWhoseCellOrReferencedCellWasEdited()
        {
            var wb = NewWorkbook();
            var ws = (Excel.Worksheet)wb.Worksheets[1];
            ws.Cells[2, 2].Value2 = 3.0;
            ws.Cells[2, 3].Value2 = 2.5;
            // Entry at B2. Its Amount property reads B2 itself, and its Total property reads the
            // referenced cell C2.
            var entry = new StorageEntry { Row = 2, Column = 2, IgnoreDefault = true };
            entry.Properties.Add(StorageProperty.CreateValueProperty("Budget", "Amount", null));
            entry.Properties.Add(StorageProperty.CreateValueProperty("Budget", "Total", new Reference(2, 3)));
            var info = new StorageInfo { Sheet = ws.Name };
            info.StorageEntries.Add(entry);
            var budget = new BudgetInfo(new ExecuteResult { Storages = new StorageInfoCollection(new[] { info }) }, new ExcelContext(wb, null), false);
            // The values present at construction are the baseline, so nothing counts as changed
            // yet.
            Assert.False(budget.HasChanges);

            // Only the referenced cell C2 is edited.
            ws.Cells[2, 3].Value2 = 4.0;
            // A check for changes first, as a close or a switch to design does before the store.
            Assert.True(budget.HasChanges);
            var changed = budget.GetStorageEntries().Single();
            // The edited entry is reported as an insert carrying 3.0 for Amount and 12.0 for
            // Total.
            Assert.Equal(StorageStrategy.Insert, changed.Strategy);
            Assert.Equal(new object[] { 3.0, 12.0 }, changed.Properties.Select(p => p.Value));

            ws.Cells[2, 2].Value2 = "0.00";
            // Writing the text "0.00" into B2 turns the entry into a delete.
            Assert.Equal(StorageStrategy.Delete, budget.GetStorageEntries().Single().Strategy);

            // A sheet whose used range is the single cell A1.
            var one = NewWorkbook();
            var a1 = (Excel.Worksheet)one.Worksheets[1];
            a1.Cells[1, 1].Value2 = 5.0;
            var a1Info = new StorageInfo { Sheet = a1.Name };
            var a1Entry = new StorageEntry { Row = 1, Column = 1 };
            a1Entry.Properties.Add(StorageProperty.CreateValueProperty("Budget", "Amount", null));
            a1Info.StorageEntries.Add(a1Entry);
            var a1Budget = new BudgetInfo(new ExecuteResult { Storages = new StorageInfoCollection(new[] { a1Info }) }, new ExcelContext(one, null), false);
            a1.Cells[1, 1].Value2 = 6.0;
            // An entry at A1 without IgnoreDefault reports the new value 6.0.
            Assert.Equal(6.0, a1Budget.GetStorageEntries().Single().Properties[0].Value);
        }

        [Theory]
        [InlineData(true, true, "ann", "secret")]
        [InlineData(true, false, "ann", "")]
        [InlineData(false, true, "", "")]
        public void HistorySettingsKeepCredentialsOnlyAsAllowedAndDropExpiredParameters(bool remember, bool autoConnect, string user, string password)
        {
            var file = TempFile("history.xml");
            var report = Guid.NewGuid();
            // The path lies in a fresh folder, so the settings start without a saved file.
            var settings = HistorySettings.LoadSettings(file);
            settings.RememberCredentials = remember;
            settings.AutoConnect = autoConnect;
            settings.CurrentUser = "ann";
            settings.CurrentPassword = "secret";
            settings.CurrentService = "http://server/a";
            var values = new ParameterValueCollection();
            values.Add("Year", "2024");
            settings.ParametersHistory.SetHistory("ann", report, "Sales", values);
            settings.ParametersHistory.SetHistory("ann", Guid.NewGuid(), "Old", new ParameterValueCollection());
            // The Old history was last used 91 days ago, which makes it expire. Only the Sales
            // history comes back after the reload.
            settings.ParametersHistory.Single(h => h.Key.ReportName == "Old").Key.LastUsed = DateTime.Now.AddDays(-91);

            settings.Save();
            var back = HistorySettings.LoadSettings(file);

            // Remembered credentials with auto-connect keep user and password. Without
            // auto-connect only the user is kept, and without remembering neither is kept. A
            // missing user counts as empty. The service address is kept in every case.
            Assert.Equal((user, password, "http://server/a"), (back.CurrentUser ?? "", back.CurrentPassword, back.ServiceHistory.Cast<string>().Single()));
            Assert.Equal("Sales", back.ParametersHistory.Single().Key.ReportName);
            Assert.Equal("2024", back.ParametersHistory.GetHistory("ann", report, "Sales", null).Values.Single().Value);
        }

        [Fact]
        public void ARememberedPasswordIsStoredProtectedAndAScrambledOneStillReads()
        {
            var settings = HistorySettings.LoadSettings(TempFile("history.xml"));
            settings.CurrentPassword = "secret";

            // Neither the stored value nor its unscrambled form contains the plain password.
            Assert.DoesNotContain("secret", new[] { settings.EncryptedPassword, WelraTro.Toolkit.Crypto.Unscramble(settings.EncryptedPassword) });
            Assert.Equal("secret", settings.CurrentPassword);
            // A value written with the Scramble routine must still read back as the plain
            // password.
            settings.EncryptedPassword = WelraTro.Toolkit.Crypto.Scramble("older");
            Assert.Equal("older", settings.CurrentPassword);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("bm90IGEga2V5")]
        [InlineData("not base64!")]
        public void WithoutAValidOemKeyTheProductNameStays(string key)
        {
            // SetOEMTitle rejects each of these keys, and Replace then leaves the product name
            // unchanged.
            Assert.False(OEMHelper.Instance.SetOEMTitle(key));
            Assert.Equal("SOLRODOR Designer", OEMHelper.Instance.Replace("SOLRODOR Designer"));
        }

        [Theory]
        [InlineData(2, 3, 3, false)]
        [InlineData(3, 3, 3, true)]
        public void ComCallsAreRetriedUntilTheTriesRunOut(int failures, int tries, int calls, bool throws)
        {
            var count = 0;
            var error = Record.Exception(() => RetryPolicy.RetryOnComException(() =>
            {
                // The counter goes up before the comparison, so calls 1 up to the failure count
                // throw.
                if (++count <= failures) throw new COMException("busy");
            }, tries, 1));

            Assert.Equal((calls, throws), (count, error is COMException));
        }

        [Fact]
        public void ReportManagerReadsTheManifestBesideTheWorkbook()
        {
            var wb = NewWorkbook();
            var file = TempFile("report.xlsx");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            wb.SaveAs(file);
            // The saved workbook has no manifest yet, so it is not a portal report.
            Assert.False(new ReportManager(null, new ExcelContext(wb, null)).IsPortalReport);
            // The manifest is written beside the workbook under the full file name plus
            // ".manifest", and the writer is closed before the next manager reads it.
            using (var writer = File.CreateText(file + ".manifest"))
                new System.Xml.Serialization.XmlSerializer(typeof(ReportManifest)).Serialize(writer, new ReportManifest { ReportId = "42", Url = "http://portal", RunOnlyMode = true });

            // A new manager is created so the manifest is read again.
            var manager = new ReportManager(null, new ExcelContext(wb, null));

            Assert.True(manager.IsPortalReport);
            Assert.Equal(("42", "http://portal", true), (manager.Manifest.ReportId, manager.Manifest.Url, manager.Manifest.RunOnlyMode));
        }

        [Fact]
        public void AContentFolderSetInCodeIsReadBack()
        {
            var folder = Path.Combine(Path.GetTempPath(), "welratro-content");
            try
            {
                Settings.ContentFolder = folder;
                Assert.Equal(folder, Settings.ContentFolder);
            }
            finally
            {
                // The value was not persisted: the next read takes the configured one again.
                Settings.ResetAppSettings();
            }
        }
    }
}
