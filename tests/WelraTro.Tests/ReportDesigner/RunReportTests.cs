using System;
using System.IO;
using System.Linq;
using WelraTro.ReportDesigner;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;
using WelraTro.ReportPlayer;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Instance;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace WelraTro.Tests.ReportDesigner
{
    [Collection("AddIn")]
    public class RunReportTests
    {
        readonly AddInHost m_host;

        public RunReportTests(AddInHost host)
        {
            m_host = host;
        }

        // Opens its own copy of the sample report, runs it for period 2024-02 as the run pane does and renders the result.
        DesignEnvironment RunSampleReport(string name)
        {
            var app = m_host.OpenReport(name, "C01");
            var env = m_host.Run(() => app.CurrentEnvironment);
            AsyncResult<ExecuteResult> done = null;
            m_host.Run(() =>
            {
                env.ExecuteReport(new ParameterValueCollection(new ParameterValue("Period", "2024-02")), r => done = r);
                env.RestoreReport();
            });
            Assert.True(m_host.WaitFor(() => done != null));
            Assert.Null(done.Error);
            Assert.True(m_host.Run(() => env.RenderReport(done.Result, PublishType.Run, null)).Wait(60000));
            return env;
        }

        static object Cell(Excel.Worksheet sheet, int row, int column) => ((Excel.Range)sheet.Cells[row, column]).Value2;

        [Fact]
        public void RunWritesTheServersSumsIntoTheSheet()
        {
            RunSampleReport("Run report.xlsx");

            var expected = m_host.Server.Store.Facts.Where(f => (string)f["Company"] == "C01" && (string)f["Period"] == "2024-02")
                .GroupBy(f => (string)f["Account"]).OrderBy(g => g.Key).ToList();
            m_host.Run(() =>
            {
                var sheet = (Excel.Worksheet)m_host.App.ActiveWorkbook.Worksheets["Report"];
                Assert.Equal("Sample Report", Cell(sheet, 1, 1));
                for (int i = 0; i < expected.Count; i++)
                {
                    Assert.Equal(expected[i].Key, Convert.ToString(Cell(sheet, 5 + i, 1)));
                    Assert.Equal(expected[i].Sum(f => (decimal)f["Amount"]), Convert.ToDecimal(Cell(sheet, 5 + i, 3)));
                    Assert.Equal(expected[i].Sum(f => (decimal)f["Budget"]), Convert.ToDecimal(Cell(sheet, 5 + i, 4)));
                }
                Assert.Null(Cell(sheet, 5 + expected.Count, 1));
            });
        }

        [Fact]
        public void DrillDownOnAResultCellListsItsLedgerRows()
        {
            var env = RunSampleReport("Drill report.xlsx");

            var sheet = m_host.Run(() =>
            {
                var wb = m_host.App.ActiveWorkbook;
                ((Excel.Worksheet)wb.Worksheets["Report"]).Activate();
                env.DrillDown(DrillDownType.Normal, Globals.ThisAddIn.GetDrillDownId(), 5, 3, 0);
                return (Excel.Worksheet)wb.ActiveSheet;
            });

            var rows = m_host.Server.Store.Facts.Where(f => (string)f["Company"] == "C01" && (string)f["Period"] == "2024-02" && (string)f["Account"] == "4000").ToList();
            m_host.Run(() =>
            {
                Assert.StartsWith("#", sheet.Name);
                Assert.Equal("Report!A5:D5", Cell(sheet, 1, 1));
                Assert.Equal("Actual amount", Cell(sheet, 4, 4));
                for (int i = 0; i < rows.Count; i++)
                {
                    Assert.Equal("4000", Convert.ToString(Cell(sheet, 5 + i, 1)));
                    Assert.Equal(rows[i]["Amount"], Convert.ToDecimal(Cell(sheet, 5 + i, 4)));
                }
                Assert.Null(Cell(sheet, 5 + rows.Count, 1));
            });
        }
    }
}
