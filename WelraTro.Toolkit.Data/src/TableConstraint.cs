/*
 * Named table constraint holding a mutable list of primary key column names, created empty with
 * each instance.
 */
using System.Collections.Generic;
using WelraTro.Toolkit;

namespace WelraTro.Toolkit.Data
{
	public class TableConstraint
	{
		string m_name;
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public List<string> PrimaryKeys
		{
			get { return m_pks; }
		}
		List<string> m_pks = new List<string>();
	}




}
