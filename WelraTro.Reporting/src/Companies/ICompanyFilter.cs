/*
 * Declares a filter that narrows a sequence of companies to a list, and a delegate that builds one
 * from a filter name.
 */
using System.Collections.Generic;

namespace WelraTro.Reporting.Companies
{
	public delegate ICompanyFilter CompanyFilterFactory(string filterName);
	public interface ICompanyFilter
	{
		#region Methods

		List<Company> Filter(IEnumerable<Company> companies);

		#endregion
	}
}
