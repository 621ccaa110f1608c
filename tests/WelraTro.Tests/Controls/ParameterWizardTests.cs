/*
 * Drives the parameter wizard through its pages for two attributes and checks the parameter it
 * adds to the context. The fake metadata gains an "Org" dimension with a "Unit" attribute, a tree
 * mapping from Customer to Org.Unit, and Date.Year as the period dimension. Ui.Run opens the
 * wizard modally on its UI thread, and the lambda answers the dialog once it has been open for 500
 * ms.
 */
using System.Windows.Forms;
using WelraTro.Controls;
using WelraTro.Controls.Report;
using WelraTro.Reporting;
using WelraTro.Reporting.Period;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Rql;
using Xunit;

namespace WelraTro.Tests.Controls
{
    public class ParameterWizardTests
    {
        /// <summary>
        /// Customer.Name has a tree mapping, so the tree panel is expected, with Org.Unit as source
        /// and no period. Date.Year is the period dimension, so the date range panel is expected,
        /// with the attribute itself as source and IsPeriod true.
        /// </summary>
        [Theory]
        [InlineData("Customer.Name", "_typeTreeList", ParameterType.Tree, "Org.Unit", false)]
        [InlineData("Date.Year", "_typeDateRange", ParameterType.PeriodSelection, "Date.Year", true)]
        public void WizardCreatesTreeAndPeriodParameters(string attribute, string panel, ParameterType type, string source, bool period)
        {
            var meta = new FakeMetaInfoService();
            var org = new ModuleNode("Org", "Org", ModuleInfoType.Dimension);
            org.Nodes.Add(new ModuleNode("Unit", "Unit", "Org", ModuleAttributeType.None, ModuleAttributeDataType.Text, ModuleStorageType.None));
            meta.Meta.Modules[0].Nodes.Add(org);
            meta.Meta.DimensionTrees = new TreeDimensionInfoCollection { new TreeDimensionInfo { DimensionName = "Customer", TreeDimensionAttribute = AttributeInfo.Parse("Org.Unit") } };
            meta.Meta.PeriodDimension = AttributeInfo.Parse("Date.Year");
            // Runs after every change to Meta and before GetModuleInfo reads it below.
            meta.Meta.BuildIndex();
            var context = new ParameterWizardContext { ModuleInfoProvider = meta.Meta, ModuleInfo = meta.Meta.GetModuleInfo(attribute), Parameters = new ParameterCollection(), DefaultName = "Pick" };
            // ShowDialog blocks until Finish closes the form; the lambda runs on the same thread
            // through the Ui timer.
            Ui.Run(() => new ParameterWizard(context).ShowDialog(), form =>
            {
                Ui.Click(form, "Next >");
                // The panel is looked up by control name through all nested children. Asserting
                // that it is visible checks that the wizard offers this type for the attribute.
                var choice = Ui.Find<GradientPanel>(form, panel);
                Assert.True(choice.Visible);
                choice.Selected = true;
                // Saves a screenshot only when WT_SHOTS names a folder; otherwise it returns at
                // once.
                Ui.Shot(form, "wizard-" + type);
                Ui.Click(form, "Next >");
                Ui.Click(form, "Finish");
            });
            // The wizard kept DefaultName, so the new parameter is found under "Pick".
            var parameter = context.Parameters["Pick"];
            Assert.Equal((type, source, period), (parameter.ParameterType, parameter.Source.Attribute, parameter.IsPeriod));
        }
    }
}
