/*
 * A named filter made of groups of conditions, whose display name falls back to Name when
 * DisplayName is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Reporting;

public class Expression
{
	public ExpressionInfoGroupCollection FilterGroups { get; set; }

	public string Description { get; set; }

	public string DisplayName { get; set; }

	public string Name { get; set; }

	public Guid? ExpressionSetId { get; set; }

	public int DisplayOrder { get; set; }

	public string GetDisplayName()
	{
		return string.IsNullOrEmpty(DisplayName) ? Name : DisplayName;
	}

	/// <summary>
	/// Returns null, not an empty sequence, when FilterGroups is null; repeated dimension names are
	/// removed with Distinct.
	/// </summary>
	public IEnumerable<string> GetUsedDimensions() => FilterGroups?.SelectMany(g => g.Filters.Select(f => f.DimensionName)).Distinct();
}
