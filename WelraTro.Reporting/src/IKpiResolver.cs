namespace WelraTro.Reporting
{
    public interface IKpiResolver
    {
        /// <summary>
        /// Gets a Kpi by name and set name.
        /// </summary>
        Kpi GetKpi(string kpiSetName, string kpiName);

    }
}
