/*
 * Extends ParameterValue with optional lookup choices, held either as an array of name-value items
 * or as a DataTable. Each constructor fills at most one of the two. A DataTable converts
 * implicitly into a lookup named after the table, with a null value and the table as its source.
 */
using WelraTro.Toolkit;
using System.Data;


namespace WelraTro.Reporting
{
	public class ParameterValueLookup : ParameterValue
	{
		NameValueItem[] m_lookupValues;
		DataTable m_lookupTable;

		public NameValueItem[] LookupValues
		{
			get { return m_lookupValues; }
			set { m_lookupValues = value; }
		}

		public DataTable LookupTable
		{
			get { return m_lookupTable; }
			set { m_lookupTable = value; }
		}

		public ParameterValueLookup()
		{
			
		}

		public ParameterValueLookup(string name)
			: base(name, null)
		{
		}

		public ParameterValueLookup(string name, object value)
			: base(name, value)
		{
		}

		public ParameterValueLookup(string name, object value, NameValueItem[] lookup)
			: base(name, value)
		{
			m_lookupValues = lookup;
		}

		public ParameterValueLookup(string name, object value, DataTable lookup)
			: base(name, value)
		{
			m_lookupTable = lookup;
		}

		public static implicit operator ParameterValueLookup(DataTable table)
		{
			return new ParameterValueLookup(table.TableName, null, table);
		}
	}
}
