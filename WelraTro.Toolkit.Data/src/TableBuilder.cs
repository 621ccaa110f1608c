/*
 * Builds a single DataTable row by row from name and value pairs, XML elements or object
 * properties. Values accumulate in a pending buffer indexed by column ordinal until NextRow
 * appends them as a row and clears the buffer. When columns are fixed at construction, values for
 * other names are dropped; otherwise columns are created on first use. When list property names
 * are given, array properties of objects become extra rows tagged with Level and Group columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Xml;
using WelraTro.Toolkit;

namespace WelraTro.Toolkit.Data {
	/// <summary>
	/// Построитель таблицы
	/// <para>
	/// В <see cref="TableBuilder"/> можно добавить колонку только до первого добавления значения
	/// Если таблица была создана с колонками, то и значения_можно_будет_добавлять_только_по_этим_колонкам
	/// Добавление колонки с именем, которая не заказана в списке колонок
	/// (при условии, что список непустой)
	/// вызовет исключение
	/// </para>
	/// </summary>
	public class TableBuilder {
		private readonly DataSet m_ds = new DataSet();
		private List<object> m_currentValues;

		public TableBuilder(string name) : this(name, null, null) {
		}

		private readonly bool m_fixedColumns;
		private readonly List<string> m_lists;

		public TableBuilder(string name, string[] columns, string[] lists) {
			var table = new DataTable(name);
			m_ds.Tables.Add(table);
			if(ArrayUtils.IsNullOrEmpty(lists)) m_lists = new List<string>();
			else {
				m_lists = new List<string>(lists);
				// Level and Group are added before any fixed columns, so they take ordinals 0 and
				// 1.
				Data.Columns.Add("Level", typeof(int));
				Data.Columns.Add("Group", typeof(int));
			}
			if(ArrayUtils.IsNullOrEmpty(columns)) return;
			m_fixedColumns = true;
			DataUtils.AddColumns(table, columns);
		}

		public void AddXml(XmlElement parentElement) {
			// Each child element becomes one row made of its attributes and the texts of its child
			// elements; non-element nodes are skipped.
			foreach(XmlNode element in parentElement.ChildNodes) {
				if(!(element is XmlElement)) continue;
				foreach(XmlAttribute attr in element.Attributes) AddValue(attr);
				foreach(XmlNode node in element.ChildNodes) {
					if(node is XmlElement) AddValue(node.Name, node.InnerText);
				}
				NextRow();
			}
		}


		private bool HasLevels {
			get { return m_lists.Count > 0; }
		}

		private int m_group;

		public void AddObject(object obj) {
			// Enumerable objects, strings included, are expanded item by item instead of being
			// read as properties; a null obj fails at GetType.
			if(obj is System.Collections.IEnumerable) {
				foreach(object value in (System.Collections.IEnumerable)obj) {
					AddObject(value);
				}
				return;
			}
			var type = obj.GetType();
			var lists = new Dictionary<int, Array>();
			// A new top-level object starts its own group number; nested items arrive with Level
			// and Group already set by the loop below, so they keep the parent's group.
			if(HasLevels && m_currentValues == null) {
				AddValue("Level", 0);
				AddValue("Group", ++m_group);
			}
			var allPropertyInfos = type.GetProperties();
			foreach(var pi in allPropertyInfos) {
				// Indexers are skipped because they cannot be read without arguments.
				if(pi.GetIndexParameters().Length != 0) continue;
				if(CheckColumn(pi.Name) && IsBrowsable(pi)) {
					if(pi.PropertyType.IsArray) {
						var value = pi.GetValue(obj, null) as Array;
						// Without levels an array is stored as XML-serialized text; with levels
						// only arrays named in the lists become child rows, at the name's position
						// plus one, e.g. the second list name gives level 2.
						if(HasLevels == false) AddValue(pi.Name, value != null ? XmlUtils.SerializeToString(value) : null);
						else if(value != null) {
							var level = m_lists.IndexOf(pi.Name)+1;
							if(level > 0) lists.Add(level, value);
						}
					}
					else AddValue(pi.Name, pi.GetValue(obj, null));
				}
			}
			// The parent row is written before its children, so child rows follow it in the table.
			NextRow();
			foreach(var level in lists.Keys) {
				foreach(var value in lists[level]) {
					AddValue("Level", level);
					AddValue("Group", m_group);
					AddObject(value);
				}
			}
		}

		private bool IsBrowsable(PropertyInfo pi) {
			var attrs = pi.GetCustomAttributes(typeof(System.ComponentModel.BrowsableAttribute), true);
			// Returns the value of the first BrowsableAttribute found; properties without one are
			// included.
			for(int i = 0; i < attrs.Length; i++)
				return ((System.ComponentModel.BrowsableAttribute)attrs[i]).Browsable;
			return true;
		}

		private bool CheckColumn(string name) {
			// List names pass even with fixed columns, because their arrays feed child rows.
			return !m_fixedColumns || Data.Columns.Contains(name) || m_lists.IndexOf(name) >= 0;
		}

		public void AddValue(XmlAttribute attr) {
			AddValue(attr.Name, attr.Value);
		}

		public void AddValue(string name, object value) {
			if(!CheckColumn(name)) return;
			// Columns created here have the DataColumn default type, string.
			if(!Data.Columns.Contains(name)) Data.Columns.Add(name);
			if(m_currentValues == null) m_currentValues = new List<object>(10);
			int columnIndex = Data.Columns[name].Ordinal;
			while(m_currentValues.Count <= columnIndex) m_currentValues.Add(null);
			m_currentValues[columnIndex] = value;
		}

		public void NextRow() {
			// With no pending values no empty row is added.
			if(m_currentValues == null) return;
			Data.Rows.Add(m_currentValues.ToArray());
			m_currentValues = null;
		}

		public DataTable Data {
			get { return m_ds.Tables[0]; }
		}
	}
}
