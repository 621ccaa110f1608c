using System.Collections.Generic;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Reporting.Feature.CompanyConfiguration
{
    /// <summary>
    /// Gets all active companies based on the given filter.
    /// </summary>
    public class GetCompaniesRequest : IRequest<GetCompaniesResponse>
    {
        public string FilterName { get; set; }
    }

    /// <summary>
    /// Companies are returned with their connection and integration as id and display text pairs.
    /// </summary>
    public class GetCompaniesResponse
    {
        /// <summary>
        /// The company records.
        /// </summary>
        public IEnumerable<Company> Companies { get; set; }

        /// <summary>
        /// The company record returned from the GetCompanyRequest.
        /// </summary>
        public class Company
        {
            /// <summary>
            /// Identifier of the company record.
            /// </summary>
            public System.Guid Id { get; set; }

            public string DisplayText { get; set; }

            public Connection Connection { get; set; }

            public Integration Integration { get; set; }

            /// <summary>
            /// Country code of the company.
            /// </summary>
            public string CountryCode { get; set; }

        }

        public class Connection
        {
            public System.Guid Id { get; set; }

            public string DisplayText { get; set; }
        }

        public class Integration
        {
            public System.Guid Id { get; set; }

            public string DisplayText { get; set; }
        }
    }
}
