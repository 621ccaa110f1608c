/*
 * Company summary of id, code, name, connection and integration. It can be filled from a
 * TenantUserCompany, and CompanyService also builds it from Company rows.
 */
using WelraTro.Reporting.Security;
using System;

namespace WelraTro.Reporting;

[System.Diagnostics.DebuggerDisplay("{Id}: {Code} - {Name}")]
public class PartnerCompanyInfo
{
	public PartnerCompanyInfo()
	{
	}

	public PartnerCompanyInfo(TenantUserCompany daf)
	{
		Id = daf.CompanyId;
		Code = daf.Company;
		Name = daf.CompanyDescription;
		SystemConnectionName = daf.SystemConnectionName;
		IntegrationName = daf.IntegrationName;
	}

	public Guid Id { get; set; }
	public string Code { get; set; }
	public string Name { get; set; }
	public string SystemConnectionName { get; set; }
	public string IntegrationName { get; set; }
}
