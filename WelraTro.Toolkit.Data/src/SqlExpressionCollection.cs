/*
 * Collection of SQL expressions that can be filled from plain .NET values, each wrapped as a
 * constant expression.
 */
using System;
using System.Collections;

namespace WelraTro.Toolkit.Data
{
	[Serializable]
	public class SqlExpressionCollection : SQLOMCollection<SqlExpression>
	{
		public SqlExpressionCollection()
		{
		}
	
		/// <summary>
		/// Создает коллекцию на основе существующей.
		/// </summary>
		/// <param name="coll">Исходная коллекция</param>
		internal SqlExpressionCollection(SqlExpressionCollection coll)
		{
			AddRange(coll);
		}

		public static SqlExpressionCollection FromList(IList values)
		{
			SqlExpressionCollection coll = new SqlExpressionCollection();
			foreach(object value in values)
			{
				coll.Add(value);
			}
			return coll;
		}

		public void Add(object val)
		{
			// Null values are skipped without adding anything, so FromList may yield fewer items
			// than the source list.
			if(val == null)
			{
				return;
			}
			SqlConstant constant;
			// An existing SqlConstant is used as is; strings, int, DateTime, double, float
			// (widened to double) and decimal map to matching constants; any other type falls back
			// to its ToString text as a string constant, e.g. a long 5 becomes the string "5".
			if(val is SqlConstant) constant = (SqlConstant)val;
			else if(val is string) constant = SqlConstant.String((string)val);
			else if(val is int) constant = SqlConstant.Number((int)val);
			else if(val is DateTime) constant = SqlConstant.Date((DateTime)val);
			else if(val is double) constant = SqlConstant.Number((double)val);
			else if(val is float) constant = SqlConstant.Number((double)(float)val);
			else if(val is decimal) constant = SqlConstant.Number((decimal)val);
			else constant = SqlConstant.String(val.ToString());
			base.Add(SqlExpression.Constant(constant));
		}
		
	}
}
