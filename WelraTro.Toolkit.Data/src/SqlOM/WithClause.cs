/*
 * Holds the named subqueries of an SQL WITH clause as an ordered list of name and query pairs.
 * Parts are added one at a time or merged from another clause, and can be looked up by name.
 * Validate requires at least one part and a query in each, then validates each query in turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelraTro.Toolkit;

namespace WelraTro.Toolkit.Data.SqlOM {
	/// <summary>
	/// Условие WITH
	/// </summary>
	public class WithClause : SelectStatement, ICloneable {

		public bool PartExists(string alias) {
			foreach(With item in withs) {
				// String.Compare without options is culture-sensitive and case-sensitive; only
				// equality is tested.
				if(String.Compare(item.Name, alias) == 0) return true;
			}
			return false;
		}

		public void Add(string name, SelectStatement query) {
			// Duplicate names are accepted; PartExists is how a caller can detect them.
			withs.Add(new With(name, query));
		}

		public void Add(WithClause withClause) {
			// The merged entries are the same With instances, now shared by both clauses.
			foreach(With item in withClause.WithCollection) withs.Add(item);
		}

		public void Clear() {
			withs.Clear();
		}

		/// <summary>
		/// Коллекция
		/// </summary>
		private WithCollection withs = new WithCollection();

		internal WithCollection WithCollection {
			get { return withs; }
		}

		public IEnumerable<With> Withs { get { return withs; } }

		public bool IsEmpty {
			get { return withs.Count == 0; }
		}

		object ICloneable.Clone() {
			return Clone();
		}

		public WithClause Clone() {
			// With entries are shared with the source clause; their fields are readonly, so
			// neither clause can rename or repoint them.
			var result = new WithClause { withs = new WithCollection(withs) };
			return result;
		}

		public override void Validate() {
			if(withs.Count == 0) throw new InvalidQueryException("A with clause must have at least one select statement");
			foreach(With with in withs) {
				if(with.Query == null) throw new InvalidQueryException("A query must be set");
				with.Query.Validate();
			}
		}
	}

	/// <summary>
	/// Name and query of one WITH part, fixed at construction.
	/// </summary>
	public class With {
		public readonly string Name;
		public readonly SelectStatement Query;

		public With(string name, SelectStatement query) {
			Name = name;
			Query = query;
		}
	}
}
