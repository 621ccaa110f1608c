using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
	public class DependencyCollection : List<Dependency>
	{
		/// <summary>Determines whether the <see cref="DependencyCollection"/> contains any dependency within the provided <see cref="IEnumerable{String}"/>.</summary>
		/// <param name="list">The <see cref="IEnumerable{String}"/> of parameter names to use.</param>
		/// <returns><see langword="true"/> if the collection contains any <see cref="Dependency"/> within the provided <paramref name="list"/>, otherwise <see langword="false"/>.</returns>
		public bool ContainsAny(IEnumerable<string> list)
		{
			// A name matches only when it is exactly equal, including case. An empty list gives
			// false.
			return list.Any(name => this.Any(dep => dep.ParameterName == name));
		}
	}
}
