/*
 * Contract for reading, creating, updating and deleting company records. Companies can be found by
 * id, by connection, by tenant, or by company code within an integration and system connection.
 * Deletions can target one company, a set of ids, or every company of a connection or integration.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace WelraTro.Reporting
{
	public interface ICompanyService
	{
		Company GetCompanyById(Guid id);

		Task<Company> GetCompanyByIdAsync(Guid id, CancellationToken cancellationToken);

		IEnumerable<Company> GetCompanies();

		IEnumerable<Company> GetAllCompanies(IEnumerable<Guid> tenantIds, string searchString = null);

		IEnumerable<Company> GetCompaniesByConnection(Guid connectionId);

		IEnumerable<Company> GetCompanies(IEnumerable<Guid> companyIds);

		/// <summary>
		/// This overload finds companies by integration and system connection names, not by the
		/// list of ids taken by the overload above.
		/// </summary>
		IEnumerable<Company> GetCompanies(string integrationName, string systemConnectionName);

		/// <summary>
		/// Each code is looked up within the given integration and system connection names.
		/// </summary>
		IEnumerable<Company> GetCompaniesByCode(string integrationName, string systemConnectionName, IEnumerable<string> companyCodes);

		Company GetCompanyByCode(string integrationName, string systemConnectionName, string companyCode);

		/// <summary>
		/// This overload finds the connection by its id instead of by the integration and
		/// connection names used above.
		/// </summary>
		Company GetCompanyByCode(Guid systemConnectionId, string companyCode);

		/// <summary>
		/// The result maps each Guid key to an array of partner company info.
		/// </summary>
		IDictionary<Guid, PartnerCompanyInfo[]> GetCompaniesByTenantId(Guid[] tenantIds);

		void CreateCompanies(IEnumerable<Company> companies);

		void CreateCompany(Company company);

		void UpdateCompany(Company company);

		void UpdateCompanies(IEnumerable<Company> companies);

		void DeleteCompanyById(Guid id);

		void DeleteCompanyByCode(string integrationName, string systemConnectionName, string companyCode);

		void DeleteCompaniesBySystemConnection(string connectionName);

		void DeleteCompaniesByIntegration(string integrationName);

		void DeleteCompaniesByIds(IEnumerable<Guid> companyIds);

		void CreateOrUpdateCompanies(IEnumerable<Company> companies);

		void DeleteCompaniesBySystemConnectionId(Guid connectionId);
	}
}
