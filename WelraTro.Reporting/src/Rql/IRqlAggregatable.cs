/*
 * Marks an Rql element that carries an aggregation, such as sum, count or group.
 */
using WelraTro.Framework.Meta;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Linq;
using WelraTro.Toolkit.StringTemplate;

namespace WelraTro.Reporting.Rql
{
	public interface IRqlAggregatable
	{
		RqlAggregation Aggregate { get; }
	}
}
