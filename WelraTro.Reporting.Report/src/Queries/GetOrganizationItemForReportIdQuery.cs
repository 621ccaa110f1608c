using System;
using WelraTro.Infrastructure.Mediator;
using WelraTro.Tenants;

namespace WelraTro.Reporting.Report.Queries
{
	/// <summary>
	/// Query to map a Report ID to an OrganizationItem. See class GetOrganizationItemForReportId for docs.
	/// </summary>
	public class GetOrganizationItemForReportIdQuery : IRequest<OrganizationItem>
	{
		/// <summary>
		/// Report's ID.
		/// </summary>
		public Guid ReportId { get; set; }
	}
}
