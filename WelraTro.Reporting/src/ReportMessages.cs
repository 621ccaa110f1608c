/*
 * Mediator request and result types for two queries, each carrying ReportId, IntegrationName and
 * CompanyId. One result lists the data dimensions the report uses and the other lists its report
 * dimensions, both as strings.
 */
using System;
using System.Collections.Generic;
using WelraTro.Infrastructure.Mediator;
// ReSharper disable UnusedAutoPropertyAccessor.Global

namespace WelraTro.Reporting
{
	public class GetDataDimensionsUsedByReportQuery : IRequest<GetDataDimensionsUsedByReportQueryResult>
	{
		public Guid ReportId { get; set; }

		public String IntegrationName { get; set; }

		public Guid CompanyId { get; set; }
	}

	public class GetDataDimensionsUsedByReportQueryResult
	{
		public List<string> DataDimensions { get; set; }
	}


	public class GetReportDimensionsQuery : IRequest<GetReportDimensionsQueryResult>
	{
		public Guid ReportId { get; set; }

		public String IntegrationName { get; set; }

		public Guid CompanyId { get; set; }
	}

	public class GetReportDimensionsQueryResult
	{
		public List<string> ReportDimensions { get; set; }
	}
}
