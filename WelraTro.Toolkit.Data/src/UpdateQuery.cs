/*
 * Describes an SQL UPDATE: a target table, the field assignments in Terms and a WHERE clause whose
 * terms combine with AND.
 */
namespace WelraTro.Toolkit.Data
{
	public class UpdateQuery : QueryStatement
	{

		public UpdateQuery() : this(null)
		{
		}

		private UpdateTermCollection terms = new UpdateTermCollection();
		private WhereClause whereClause = new WhereClause(WhereClauseRelationship.And);
		private FromTerm _table;

		/// <summary>
		/// Конструктор объекта UpdateQuery
		/// </summary>
		public UpdateQuery(string qualifiedTableName)
		{
			_table = FromTerm.Parse(qualifiedTableName,null);
		}

		/// <summary>
		/// Термы UpdateQuery - UpdateTerm
		/// </summary>
		public UpdateTermCollection Terms
		{
			get{return terms;}
		}

		/// <summary>
		/// Условие WHERE для запроса UpdateQuery
		/// </summary>
		public WhereClause WhereClause
		{
			get{return whereClause;}
		}


		public FromTerm Table
		{
			get{return _table;}
			// The table can be replaced after construction, so Validate checks it again.
			set{_table = value;}
		}


		public override void Validate()
		{
			// Only the table and a non-empty term list are required; the WHERE clause may stay
			// empty and is not checked here.
			if (_table == null) throw new InvalidQueryException("Table is not set.");
			if (terms.Count == 0) throw new InvalidQueryException("Terms collection is empty.");
		}
	}
}
