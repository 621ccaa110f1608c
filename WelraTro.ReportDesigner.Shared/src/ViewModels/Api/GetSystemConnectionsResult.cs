/*
 * Lists system connections by id and display name, with the current connection given as a string
 * and the integration name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
    /// <summary>
    /// The debugger shows the display name followed by the unquoted id.
    /// </summary>
    [DebuggerDisplay("{DisplayName} ({Id,nq})")]
    public class SystemConnectionInfoViewModel
    {
        public Guid Id { get; set; }
        public string DisplayName { get; set; }
    }

    public class GetSystemConnectionResult
    {
        public IEnumerable<SystemConnectionInfoViewModel> Connections { get; set; }
        public string CurrentConnection { get; set; }
        public string IntegrationName { get; set; }
    }
}
