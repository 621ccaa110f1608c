/*
 * Reads and writes Company rows through one repository, running nearly every call inside a
 * unit-of-work scope from the factory: read-only scopes for queries, and CreateAndSaveChanges
 * scopes for creates, updates and deletes. Ordinary queries go through Read(), while the
 * tenant-spanning ones use CrossContextRead() to reach companies of the given tenant ids. Results
 * are turned into lists or arrays inside the scope, so the rows are loaded before the scope
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelraTro.DataAccess;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Collections.Generic;

namespace WelraTro.Reporting
{
	public class CompanyService : ICompanyService
	{
		private readonly IUnitOfWorkScopeFactory _scopeFactory;
		private readonly IRepository<Company> _companyRepository;

		public CompanyService(IUnitOfWorkScopeFactory scopeFactory, IRepository<Company> companyRepository)
		{
			_scopeFactory = scopeFactory;
			_companyRepository = companyRepository;
		}

		public Company GetCompanyById(Guid id)
		{
			return _scopeFactory.CreateReadOnly(() => _companyRepository.GetById(x => x.Id == id));

		}
		public async Task<Company> GetCompanyByIdAsync(Guid id, CancellationToken cancellationToken)
		{
			return await _scopeFactory.CreateReadOnlyAsync(async () => await _companyRepository.GetByIdAsync(c => c.Id == id, cancellationToken));
		}

		public IEnumerable<Company> GetCompanies()
		{
			return _scopeFactory.CreateReadOnly(() =>
			{
				var items = _companyRepository.Read();
				// A null from Read() is handed back as null rather than as an empty list.
				if (items == null)
				{
					return null;
				}
				return items.ToList();
			});
		}

		public IDictionary<Guid, PartnerCompanyInfo[]> GetCompaniesByTenantId(Guid[] tenantIds)
		{
			// Unlike the other reads, this runs without a unit-of-work scope. The toolkit's
			// AggregateBy groups the matches by TenantId into PartnerCompanyInfo arrays.
			return _companyRepository.CrossContextRead().Where(c => tenantIds.Contains(c.TenantId))
				.AggregateBy(c => c.TenantId, c => new PartnerCompanyInfo
				{
					Id = c.Id,
					Code = c.CompanyCode,
					Name = c.CompanyName,
					IntegrationName = c.IntegrationName,
					SystemConnectionName = c.SystemConnectionName
				});
		}

		public IEnumerable<Company> GetAllCompanies(IEnumerable<Guid> tenantIds, string searchString = null)
		{
			return _scopeFactory.CreateReadOnly(() =>
			{
				var companies = new List<Company>();
				// The search text is lower-cased once so it can be compared with
				// CompanyName.ToLower(), giving a case-insensitive substring match; null means no
				// name filter.
				if (searchString != null)
				{
					searchString = searchString.ToLower();
				}
				// The tenant ids are split with GetChunks(4000), one query runs per chunk, and
				// each chunk's matches are appended to the result list.
				foreach (IList<Guid> chunk in tenantIds.ToList().GetChunks(4000))
				{
					companies.AddRange(_companyRepository.CrossContextRead()
										.Where(i => chunk.Contains(i.TenantId)
										&& (searchString == null || i.CompanyName.ToLower().Contains(searchString))));
				}
				return companies;
			});
		}

		public IEnumerable<Company> GetCompaniesByConnection(Guid connectionId)
		{
			return _scopeFactory.CreateReadOnly(() => _companyRepository.Read().Where(x => x.ConnectionId == connectionId).ToArray());
		}

		public IEnumerable<Company> GetCompanies(IEnumerable<Guid> companyIds)
		{
			return _scopeFactory.CreateReadOnly(() => _companyRepository.Read().Where(c => companyIds.Contains(c.Id)).ToArray());
		}

		public IEnumerable<Company> GetCompanies(string integrationName, string systemConnectionName)
		{
			// Integration names match case-insensitively by lower-casing both sides, while
			// SystemConnectionName and, in the code lookups below, CompanyCode must match exactly.
			return _scopeFactory.CreateReadOnly(() => _companyRepository.Read().Where(x => x.SystemConnectionName == systemConnectionName && x.IntegrationName.ToLower() == integrationName.ToLower()).ToArray());
		}

		public IEnumerable<Company> GetCompaniesByCode(string integrationName, string systemConnectionName, IEnumerable<string> companyCodes)
		{
			return _scopeFactory.CreateReadOnly(() => _companyRepository.Read().Where(x => x.SystemConnectionName == systemConnectionName && x.IntegrationName.ToLower() == integrationName.ToLower() && companyCodes.Contains(x.CompanyCode)).ToArray());
		}

		public Company GetCompanyByCode(string integrationName, string systemConnectionName, string companyCode)
		{
			// Returns the first match, or null when none exists.
			return _scopeFactory.CreateReadOnly(() => _companyRepository.Read().FirstOrDefault(x => x.SystemConnectionName == systemConnectionName && x.IntegrationName.ToLower() == integrationName.ToLower() && x.CompanyCode == companyCode));
		}

		public Company GetCompanyByCode(Guid systemConnectionId, string companyCode)
		{
			// This overload keys on ConnectionId instead of the connection and integration names.
			return _scopeFactory.CreateReadOnly(() => _companyRepository.Read().FirstOrDefault(x => x.ConnectionId == systemConnectionId && x.CompanyCode == companyCode));
		}
		public void CreateOrUpdateCompanies(IEnumerable<Company> companies)
		{
			// Ids are gathered first so that one query inside the scope can find which of them are
			// already stored.
			var companyIds = companies.Select(x => x.Id).ToList();

			_scopeFactory.CreateAndSaveChanges(() =>
			{
				// Only the Id values of existing rows are loaded, into a HashSet for fast
				// membership checks.
				var currentCompanyIds = _companyRepository.Read(false).Where(c => companyIds.Contains(c.Id)).Select(c => c.Id).ToHashSet();
				foreach (var company in companies)
				{
					// A default Id, or one absent from storage, is replaced by a new Guid and the
					// company is created; every other company is updated. The caller's object
					// therefore has its Id changed: a company whose row no longer exists is
					// inserted again under a fresh Id.
					if (company.Id == default || !currentCompanyIds.Contains(company.Id))
					{
						company.Id = Guid.NewGuid();
						_companyRepository.Create(company);
					}
					else
					{
						_companyRepository.Update(company);
					}
				}
			});
		}

		public void CreateCompany(Company company)
		{
			// No existence or Id check is made here; the company is created with whatever Id it
			// carries.
			_scopeFactory.CreateAndSaveChanges(() => _companyRepository.Create(company));
		}

		public void CreateCompanies(IEnumerable<Company> companies)
		{
			// All companies are created inside one CreateAndSaveChanges scope rather than one
			// scope each.
			_scopeFactory.CreateAndSaveChanges(() =>
			{
				foreach (var company in companies)
				{
					_companyRepository.Create(company);
				}
			});
		}

		public void UpdateCompany(Company company)
		{
			_scopeFactory.CreateAndSaveChanges(() => _companyRepository.Update(company));
		}

		public void UpdateCompanies(IEnumerable<Company> companies)
		{
			_scopeFactory.CreateAndSaveChanges(() =>
			{
				foreach (var company in companies)
				{
					_companyRepository.Update(company);
				}
			});
		}

		public void DeleteCompanyById(Guid id)
		{
			_scopeFactory.CreateAndSaveChanges(() => _companyRepository.Delete(x => x.Id == id));
		}

		public void DeleteCompaniesByIds(Guid[] ids)
		{
			_scopeFactory.CreateAndSaveChanges(() => _companyRepository.Delete(c => ids.Contains(c.Id)));
		}

		public void DeleteCompanyByCode(string integrationName, string systemConnectionName, string companyCode)
		{
			_scopeFactory.CreateAndSaveChanges(() => _companyRepository.Delete(i => i.SystemConnectionName == systemConnectionName && i.IntegrationName.ToLower() == integrationName.ToLower() && i.CompanyCode == companyCode));
		}

		public void DeleteCompaniesBySystemConnectionId(Guid connectionId)
		{
			_scopeFactory.CreateAndSaveChanges(() => _companyRepository.Delete(i => i.ConnectionId == connectionId));
		}

		public void DeleteCompaniesBySystemConnection(string connectionName)
		{
			_scopeFactory.CreateAndSaveChanges(() => _companyRepository.Delete(i => i.SystemConnectionName == connectionName));
		}

		public void DeleteCompaniesByIntegration(string integrationName)
		{
			// Removes companies of this integration across every connection, matching the name
			// case-insensitively.
			_scopeFactory.CreateAndSaveChanges(() => _companyRepository.Delete(i => i.IntegrationName.ToLower() == integrationName.ToLower()));
		}

		public void DeleteCompaniesByIds(IEnumerable<Guid> companyIds)
		{
			_scopeFactory.CreateAndSaveChanges(() => _companyRepository.Delete(i => companyIds.Contains(i.Id)));
		}
	}
}
