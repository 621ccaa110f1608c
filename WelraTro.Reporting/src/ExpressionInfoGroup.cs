/*
 * Named groups of filter expressions, a collection of them keyed by group name, and extension
 * methods that merge, inherit and search filters. A group keeps one filter collection for its
 * lifetime: its constructors wrap either a given collection or a clone, and the read-only Filters
 * property is filled through object initializers. When filters from another source join an
 * existing group, And or Or is ORed into the first incoming filter's logical operator so the
 * appended items connect to what is already there. Incoming collections are cloned first, so the
 * source is not changed. Parameter searches scan the Condition text of every filter.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using WelraTro.Toolkit.Data;

namespace WelraTro.Reporting
{
	[DebuggerDisplay("Name={Name} Filters={Filters.Count}")]
	public class ExpressionInfoGroup : INamedObject
	{
		/// <summary>
		/// Readonly and exposed through a getter only, so callers add to this collection instead of
		/// replacing it.
		/// </summary>
		private readonly ExpressionInfoCollection _filters;

		public ExpressionInfoGroup()
			: this((string)null)
		{ }

		public ExpressionInfoGroup(string name)
			: this(name, new ExpressionInfoCollection())
		{ }

		public ExpressionInfoGroup(ExpressionInfoGroup group)
			: this(group.Name, group.Filters.Clone())
		{ }

		/// <summary>
		/// The given collection is stored without copying, so the caller and the group share it.
		/// </summary>
		public ExpressionInfoGroup(string name, ExpressionInfoCollection filters)
		{
			this.Name = name;
			this._filters = filters;
		}

		#region Properties

		[XmlAttribute]
		public string Name { get; set; }

		[XmlArrayItem("Expression")]
		public ExpressionInfoCollection Filters { get { return _filters; } }

		#endregion

		public ExpressionInfoGroup Clone()
		{
			return new ExpressionInfoGroup(this);
		}

		/// <summary>
		/// One filter on SOLRODORModule with condition "*" and no logical operator; CreateNoAccess
		/// differs only by the Not operator.
		/// </summary>
		public static ExpressionInfoGroup CreateFullAccess()
		{
			return new ExpressionInfoGroup("SOLRODORModule")
			{
				Filters =
					{
						new ExpressionInfo
						{
							Name = "Name",
							DimensionName = "SOLRODORModule",
							LogicalOperator = RqlLogicalOperator.None,
							Operator = RqlOperator.In,
							Condition = "*"
						}
					}
			};
		}

		public static ExpressionInfoGroup CreateNoAccess()
		{
			return new ExpressionInfoGroup("SOLRODORModule")
			{
				Filters =
					{
						new ExpressionInfo
						{
							Name = "Name",
							DimensionName = "SOLRODORModule",
							LogicalOperator = RqlLogicalOperator.Not,
							Operator = RqlOperator.In,
							Condition = "*"
						}
					}
			};
		}
	}

	public class ExpressionInfoGroupCollection : NamedList<ExpressionInfoGroup>
	{
		#region Properties

		/// <summary>
		/// Flattened lazily; each enumeration walks the current groups in order.
		/// </summary>
		public IEnumerable<ExpressionInfo> AllFilters
		{
			get { return this.SelectMany(group => group.Filters); }
		}

		/// <summary>
		/// Excluded from XML and data contract serialization; Clone carries the references over,
		/// cloning each one.
		/// </summary>
		[XmlIgnore]
		[IgnoreDataMember]
		public List<NodeReference> NodeReferences { get; set; } = new List<NodeReference>();

		public int FiltersCount
		{
			get { return this.Sum(group => group.Filters.Count); }
		}
		#endregion

		public ExpressionInfoGroupCollection()
		{
		}

		public ExpressionInfoGroup Add(string groupName)
		{
			var group = new ExpressionInfoGroup(groupName);
			Add(group);
			return group;
		}

		public ExpressionInfo Add(string groupName, AttributeInfo att)
		{
			return Add(groupName, att, null);
		}
		public ExpressionInfo Add(string groupName, AttributeInfo att, string condition)
		{
			var exp = new ExpressionInfo(att);
			exp.Operator = RqlOperator.In;
			exp.Condition = condition;
			return Add(groupName, exp);
		}

		/// <summary>
		/// Reuses the group with that name or appends a new one, then adds the same info instance,
		/// which is also returned.
		/// </summary>
		public ExpressionInfo Add(string groupName, ExpressionInfo info)
		{
			ExpressionInfoGroup group;
			if (Contains(groupName))
			{
				group = this[groupName];
			}
			else
			{
				group = new ExpressionInfoGroup(groupName);
				Add(group);
			}
			group.Filters.Add(info);
			return info;
		}

		public void AddRange(ExpressionInfoGroupCollection eiGroups)
		{
			foreach (ExpressionInfoGroup eiGroup in eiGroups)
			{
				// Empty source groups are skipped, so no empty group is created.
				if (eiGroup.Filters.Count == 0)
				{
					continue;
				}
				ExpressionInfoGroup group = this[eiGroup.Name];
				var filters = eiGroup.Filters.Clone();
				if (group == null)
				{
					group = new ExpressionInfoGroup(eiGroup.Name);
					group.Filters.AddRange(filters);
					Add(group);
				}
				else
				{
					// Filters appended to an existing group get And ORed into the first item's
					// operator, so they join the existing filters with And. Example: existing [A]
					// plus incoming [B None] becomes [A, B And]. Working on the clone leaves the
					// source group unchanged.
					filters[0].LogicalOperator |= RqlLogicalOperator.And;
					group.Filters.AddRange(filters);
				}
			}
		}

		public void Remove(ExpressionInfo filter)
		{
			ExpressionInfoGroup groupToRemove = null;
			foreach (ExpressionInfoGroup group in this)
			{
				if (group.Filters.Contains(filter))
				{
					// Only the first group holding the filter is changed. A group whose sole
					// filter this is gets removed after the loop, since the collection can't be
					// changed while it is being enumerated.
					if (group.Filters.Count == 1)
					{
						groupToRemove = group;
					}
					else
					{
						group.Filters.Remove(filter);
						group.Filters.Validate();
					}
					break;
				}
			}
			if (groupToRemove != null)
			{
				Remove(groupToRemove);
			}
		}

		public ExpressionInfo Find(AttributeInfo attr)
		{
			// Groups are searched in order and the first non-null match wins.
			return this.Select(group => group.Filters.Find(attr))
				.FirstOrDefault(info => info != null);
		}

		public void Validate()
		{
			foreach (ExpressionInfoGroup group in this)
			{
				group.Filters.Validate();
			}
		}

		public ExpressionInfoGroupCollection Clone()
		{
			var clone = new ExpressionInfoGroupCollection();
			foreach (ExpressionInfoGroup group in this)
			{
				clone.Add(group.Clone());
			}
			foreach (NodeReference n in this.NodeReferences)
			{
				clone.NodeReferences.Add(n.Clone());
			}
			return clone;
		}
	}

	public static class ExpressionInfoGroupExtensions
	{
		public static void Inherit(this ExpressionInfoGroupCollection eiGroups, IEnumerable<ExpressionInfoGroup> coll, ExpressionInheritance inheritance)
		{
			foreach (ExpressionInfoGroup group in coll)
			{
				eiGroups.Inherit(group, inheritance);
			}
		}

		public static void Inherit(this ExpressionInfoGroupCollection eiGroups, ExpressionInfoGroup eiGroup, ExpressionInheritance inheritance)
		{
			eiGroups.Inherit(eiGroup.Name, eiGroup.Filters, inheritance);
		}

		/// <summary>
		/// Incoming filters are always cloned. Without a group of that name, a non-empty clone
		/// becomes a new group whatever the mode. Overwrite first strips from our group the
		/// segments that start with attributes in the incoming list, then appends with And. Add
		/// appends with And. Extend ORs Or into the first item and wraps a multi-item list in
		/// parentheses, so the wrapper gets Or unless the first item already carried And. Any other
		/// mode leaves the group as it is.
		/// </summary>
		public static void Inherit(this ExpressionInfoGroupCollection eiGroups, string groupName, ExpressionInfoCollection filters, ExpressionInheritance inheritance)
		{
			var ourGroup = eiGroups[groupName];
			var otherFilter = filters.Clone();
			if (ourGroup == null)
			{
				if (filters.Count == 0)
				{
					return;
				}
				ourGroup = new ExpressionInfoGroup(groupName);
				ourGroup.Filters.AddRange(otherFilter);
				eiGroups.Add(ourGroup);
				return;
			}

			switch (inheritance)
			{
				case ExpressionInheritance.Overwrite:
					if (otherFilter.Count > 0)
					{
						ourGroup.Filters.RemoveAttributes(otherFilter);
						otherFilter[0].LogicalOperator |= RqlLogicalOperator.And;
					}
					ourGroup.Filters.AddRange(otherFilter);
					break;
				case ExpressionInheritance.Add:
					if (otherFilter.Count > 0)
					{
						otherFilter[0].LogicalOperator |= RqlLogicalOperator.And;
					}
					ourGroup.Filters.AddRange(otherFilter);
					break;
				case ExpressionInheritance.Extend:
					if (otherFilter.Count > 0)
					{
						otherFilter[0].LogicalOperator |= RqlLogicalOperator.Or;
					}
					ourGroup.Filters.AddRange(otherFilter.AddSurroundingParentheses());
					break;
			}
		}

		public static ExpressionInfoCollection FindParameterUse(this ExpressionInfoGroupCollection eiGroups, string parameterName)
		{
			var coll = new ExpressionInfoCollection();
			eiGroups.FindParameterUse(parameterName, coll);
			return coll;
		}

		public static void FindParameterUse(this ExpressionInfoGroupCollection eiGroups, string parameterName, ExpressionInfoCollection coll)
		{
			// A filter matches when its Condition contains the parameter token, or when it holds a
			// period function whose value is the parameter name. Results are appended to coll
			// without checking for duplicates.
			string func = ExpressionTokens.GetParameterToken(parameterName, false);
			foreach (var info in eiGroups.AllFilters)
			{
				if (string.IsNullOrEmpty(info.Condition))
				{
					continue;
				}
				if (info.Condition.Contains(func))
				{
					coll.Add(info);
				}
				else
				{
					string funcName, funcValue;
					if (ExpressionTokens.GetPeriodFunction(info.Condition, out funcName, out funcValue) &&
					    funcValue == parameterName)
					{
						coll.Add(info);
					}
				}
			}
		}

		public static string[] FindParametersInUse(this ExpressionInfoGroupCollection eiGroups)
		{
			var arr = new HashSet<string>();
			eiGroups.FindParametersInUse(arr);
			var ret = new string[arr.Count];
			arr.CopyTo(ret);
			return ret;
		}

		public static void FindParametersInUse(this ExpressionInfoGroupCollection eiGroups, HashSet<string> coll)
		{
			foreach (var info in eiGroups.AllFilters)
			{
				if (string.IsNullOrEmpty(info.Condition))
				{
					continue;
				}
				// Group 1 of each match is taken as the parameter name, and the set drops repeats
				// across all filters.
				foreach (Match match in ExpressionTokens.ParametersRegex.Matches(info.Condition))
				{
					coll.Add(match.Groups[1].Value);
				}
			}
		}

		/// <summary>
		/// Find all the attributes related to the specified dimensions.
		/// </summary>
		public static ExpressionInfoCollection FindDimensionFilters(this ExpressionInfoGroupCollection eiGroups, ICollection<string> relatedDims)
		{
			ExpressionInfoCollection coll = new ExpressionInfoCollection();
			foreach (ExpressionInfoGroup group in eiGroups)
			{
				// A group that has any filter on a related dimension contributes all of its
				// filters, including those on other dimensions.
				if (group.HasDimension(relatedDims))
				{
					coll.AddRange(group.Filters);
				}
			}
			return coll;
		}

		public static bool IsAggregated(this ExpressionInfoGroup eiGroup)
		{
			return eiGroup.Filters.Any(f => f.Aggregation != RqlAggregation.None);
		}

		/// <summary>
		/// As an extension, this is not picked by eiGroups.ToString(), because the instance
		/// ToString inherited from object wins; call it as
		/// ExpressionInfoGroupExtensions.ToString(eiGroups). Each group prints its name, then its
		/// condition text between lines holding ( and ).
		/// </summary>
		public static string ToString(this ExpressionInfoGroupCollection eiGroups)
		{
			StringBuilder builder = new StringBuilder();
			foreach (ExpressionInfoGroup group in eiGroups)
			{
				builder.AppendLine(group.Name);
				builder.AppendLine("(");
				builder.AppendLine(group.Filters.GetConditions());
				builder.AppendLine(")");
			}
			return builder.ToString();
		}
	}
}
