/*
 * Describes a KPI set together with its KPI nodes. Each instance gets a new Guid from the field
 * initializer, and Clone does not copy Id, so a clone has its own Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelraTro.Toolkit;

namespace WelraTro.Reporting
{
	public class KpiSetInfoCollection : List<KpiSetInfo>
	{
	}

	public class KpiSetInfo : INamedObject
	{
		public Guid Id
		{
			get => m_id;
			set => m_id = value;
		}

		public string Name { get; set; }

		public string DisplayName { get; set; }

		public string IntegrationName { get; set; }

		public string Description { get; set; }

		public string Version { get; set; }

		public KpiNodeCollection Kpis {
			get => m_kpis;
			set => m_kpis = value;
		}

		public KpiSetInfo Clone()
		{
			var retval = new KpiSetInfo
			{
				Name = Name,
				IntegrationName = IntegrationName,
				Description = Description,
				Version = Version
			};
			// Falls back to Name when DisplayName is null. Each KPI is cloned and added through
			// the collection's Add, which sets its Container to the new list.
			retval.DisplayName = DisplayName ?? Name;
			retval.Kpis.AddRange(Kpis.Select(n => n.Clone()));
			return retval;
		}

		private KpiNodeCollection m_kpis = new KpiNodeCollection();
		private Guid m_id = Guid.NewGuid();
	}
}
