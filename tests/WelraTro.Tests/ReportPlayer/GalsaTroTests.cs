/*
 * Checks the worksheet function add-in inside an Excel Application object. NewSheet registers and
 * installs the add-in and can also register a designer COM add-in whose connector supplies display
 * names. The theory compares the value each function formula shows, with and without that
 * designer. The second test cancels a save through WorkbookBeforeSave, then saves for real and
 * reopens the file. It checks that formulas, names, sheet and document properties and custom XML
 * parts come back.
 */
using System;
using System.IO;
using Microsoft.Office.Interop.Excel;
using WelraTro.ReportPlayer;
using Xunit;

namespace WelraTro.Tests.ReportPlayer
{
    public class GalsaTroTests
    {
        class Connector : IReportingConnector
        {
            public string GetDisplayName(int row, int col, string dimension, string attribute, bool isTreeRef) => dimension + " " + attribute + " @" + row + "," + col;
        }

        static Worksheet NewSheet(bool withDesigner)
        {
            AddInRegistry.Register(GalsaTro.ProgId, typeof(GalsaTro));
            var app = new Application();
            if (withDesigner)
                app.COMAddIns.Register("WelraTro.ReportDesigner", new Connector());
            var wb = app.Workbooks.Add();
            app.AddIns.Add(GalsaTro.ProgId).Installed = true;
            return (Worksheet)wb.ActiveSheet;
        }

        [Theory]
        [InlineData(false, "=SOLRODORGet(\"Account\",\"Code\")", "[Account.Code]")]
        [InlineData(true, "=SOLRODORGet(\"Account\",\"Code\")", "Account Code @0,0")]
        [InlineData(true, "=SOLRODORPar(\"Year\")", "[@Year]")]
        [InlineData(false, "=SOLRODORFunc(\"YTD\")", "YTD")]
        [InlineData(false, "=SOLRODORRef(B2)", 0)]
        public void WorksheetFormulaCallsTheFunctionAddIn(bool withDesigner, string formula, object expected)
        {
            var ws = NewSheet(withDesigner);
            ws.Range["A1"].Formula = formula;
            Assert.Equal(expected, ws.Range["A1"].Value);
        }

        [Fact]
        public void WorkbookSavesAndOpensBackWithItsFormulasProperties()
        {
            var ws = NewSheet(false);
            var wb = ws.Parent;
            ws.Range["A1"].Formula = "=SOLRODORGet(\"Account\",\"Code\")";
            ws.Range["B2"].Value = 5;
            ws.Names.Add("Block", ws.Range["A1:B2"]);
            ws.CustomProperties.Add("Key", "K1");
            wb.CustomDocumentProperties.Add("ReportID", false, Microsoft.Office.Core.MsoDocProperties.msoPropertyTypeString, "R1");
            var id = wb.CustomXMLParts.Add("<ReportDefinition />").Id;
            bool cancel = true;
            // The handler sets cancel from the captured variable. A lambda with a ref parameter
            // must spell out every parameter type.
            wb.Application.WorkbookBeforeSave += (Workbook b, bool ui, ref bool c) => c = cancel;
            // A fresh GUID in the temp folder keeps the file name from clashing with other runs.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            wb.SaveAs(file);
            // The first SaveAs is cancelled by the handler, so no file may exist yet. Clearing
            // cancel lets the second SaveAs write it.
            Assert.False(File.Exists(file));
            cancel = false;
            wb.SaveAs(file);

            // The saved file is opened again in the same application, and its first sheet is
            // compared with what was set.
            var copy = (Worksheet)wb.Application.Workbooks.Open(file).Worksheets[1];
            Assert.Equal("[Account.Code]", copy.Range["A1"].Value);
            // The number 5 comes back as a double, since Excel holds cell numbers as doubles.
            Assert.Equal(5d, copy.Range["B2"].Value);
            Assert.Equal("$A$1:$B$2", copy.Names.Item("Block").RefersToRange.Address[true, true, XlReferenceStyle.xlA1]);
            Assert.Equal("K1", copy.CustomProperties[1].Value);
            Assert.Equal("R1", copy.Parent.CustomDocumentProperties["ReportID"].Value);
            // The id taken before saving still finds the same XML part after reopening.
            Assert.Equal("<ReportDefinition />", copy.Parent.CustomXMLParts.SelectByID(id).XML);
            File.Delete(file);
        }
    }
}
