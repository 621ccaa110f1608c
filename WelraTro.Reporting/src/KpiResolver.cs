
/*
 * Delegate form of looking up a Kpi by its set name and its name.
 */
namespace WelraTro.Reporting
{
	public delegate Kpi KpiResolver(string kpiSetName, string kpiName);

}
