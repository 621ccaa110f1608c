/*
 * Mediator request carrying label ids; its response is a list of Guids.
 */
using System;
using System.Collections.Generic;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Reporting.Report.Queries
{
    public class GetCustomerScopedLabelIdsQuery : IRequest<List<Guid>>
    {
        public List<Guid> LabelIds { get; set; }
    }
}
