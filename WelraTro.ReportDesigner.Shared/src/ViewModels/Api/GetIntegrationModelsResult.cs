/*
 * The result of listing integration models, each with an id, a name, a description, an integration
 * name and a version string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
    /// <summary>
    /// The debugger shows the name and the unquoted integration name, for example Sales - Ledger.
    /// </summary>
    [DebuggerDisplay("{Name} - {IntegrationName,nq}")]
    public class IntegrationModelInfoViewModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string IntegrationName { get; set; }
        public string Version { get; set; }
    }
    public class GetIntegrationModelsResult
    {

        public IEnumerable<IntegrationModelInfoViewModel> Models { get; set; }
    }
}
