/*
 * Declares reading DataAccessFilter entries for an integration, connection, company code and
 * principal Guid, creating one, and deleting them by id, principal, company, system connection or
 * integration.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting.Security
{
    public interface IDataAccessFilterService
    {
        IEnumerable<DataAccessFilter> GetFilters(string integrationName, string connectionName, string companyCode, Guid principalIds);
        void CreateFilter(DataAccessFilter filter);
        void DeleteFilterById(Guid id);
        /// <summary>
        /// The params array lets one call name any number of principals, including none.
        /// </summary>
        void DeleteFilterByPrincipalId(params Guid[] principalIds);
        void DeleteFilterByCompanyCode(string companyCode, string systemConnectionName);
        void DeleteFiltersBySystemConnection(string connectionName);
        void DeleteFiltersByIntegration(string integrationName);
    }
}
