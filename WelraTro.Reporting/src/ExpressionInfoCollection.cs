/*
 * List of conditions that strips the first added item's logical operator down to its Not bit, and
 * can validate itself through RqlHelper, raising Validated afterwards.
 */
using WelraTro.Reporting.Rql;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Reporting;

public class ExpressionInfoCollection : List<ExpressionInfo>
{
	public event EventHandler Validated;

	public ExpressionInfoCollection()
	{
	}

	public ExpressionInfoCollection(IEnumerable<ExpressionInfo> collection)
	{
		AddRange(collection);
	}

	public ExpressionInfo Find(AttributeInfo attr)
	{
		return this.FirstOrDefault(info => info.UniqueName == attr.UniqueName);
	}

	public ExpressionInfoCollection Clone()
	{
		return new ExpressionInfoCollection(this.Select(i => i.Clone()));
	}

	public new void AddRange(IEnumerable<ExpressionInfo> collection)
	{
		foreach (ExpressionInfo info in collection)
		{
			Add(info);
		}
	}

	/// <summary>
	/// "new" hides List&lt;T&gt;.Add, so the first-item rule applies only through this type; a
	/// reference typed as List&lt;ExpressionInfo&gt; bypasses it.
	/// </summary>
	public new void Add(ExpressionInfo item)
	{
		if (Count == 0)
		{
			// The caller's item object is changed in place.
			item.LogicalOperator &= RqlLogicalOperator.Not;
		}

		base.Add(item);
	}

	public void Validate()
	{
		RqlHelper.Validate(this);
		OnValidated();
	}

	public override string ToString()
	{
		return string.Join(Environment.NewLine, this.Select(i => i.ToString()));
	}

	private void OnValidated()
	{
		Validated?.Invoke(this, EventArgs.Empty);
	}
}
