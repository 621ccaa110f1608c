/*
 * Maps a meta-model attribute to a filter group name, and exposes the known groups as pairs of key
 * and value strings.
 */
using System.Collections.Generic;
using WelraTro.Framework.Meta;
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting
{
	public interface IFilterGroupResolver
	{
		#region Methods

		string GetGroupName(AttributeInfo att);

		#endregion

		#region Properties

		IEnumerable<KeyValuePair<string, string>> Groups { get; }

		#endregion

	}
}
