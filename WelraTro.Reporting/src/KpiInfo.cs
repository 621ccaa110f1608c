/*
 * A named holder for a KPI node collection, with an integration name and a deleted flag; the
 * collection starts empty rather than null.
 */
using System.Collections.Generic;
using WelraTro.Toolkit;

namespace WelraTro.Reporting
{
	public class KpiInfoCollection : List<KpiInfo>
	{
	}

	public class KpiInfo : NamedObject
	{
		public string IntegrationName { get; set; }

		public bool Deleted { get; set; }

		public KpiNodeCollection Kpis
		{
			get => m_kpis;
			set => m_kpis = value;
		}
		KpiNodeCollection m_kpis = new KpiNodeCollection();
	}
}
