/*
 * Lists the available companies by id and display name, with the current company given as a
 * string.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
    public class GetCompaniesResult
    {
        public IEnumerable<CompanyViewModel> Companies { get; set; }
        public string CurrentCompany { get; set; }
    }
    /// <summary>
    /// The nq specifier shows the id without quotes, for example Main (01).
    /// </summary>
    [DebuggerDisplay("{DisplayName} ({Id,nq})")]
    public class CompanyViewModel
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
    }
}
