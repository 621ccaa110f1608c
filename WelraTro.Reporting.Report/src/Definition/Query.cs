/*
 * Defines the query kinds a report can hold as table sources, each serialized as XML. Query adds
 * statement text to TableSource, database queries add a timeout, RQL queries add target and lookup
 * settings, and remote queries add credentials and an address. The parameterized constructors pass
 * name, channel and statement up the chain to Query.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
	public abstract class Query : TableSource
	{
		protected Query()
		{
		}

		/// <summary>
		/// sourceContext is stored as DataSourceChannel, the channel name that ReportUpgrader
		/// rewrites when it renames a data source.
		/// </summary>
		protected Query( string name, string sourceContext, string statement )
		{
			Name = name;
			DataSourceChannel = sourceContext;
			Statement = statement;
		}

		public string Statement { get; set; }
	}

	public class ContextQuery : Query
	{
		public ContextQuery()
		{
		}
	}

	public abstract class DataBaseQuery : Query
	{
		/// <summary>
		/// Matches the DefaultValue below: XmlSerializer omits the attribute when it equals 30, and
		/// a read that finds no attribute keeps this initial value.
		/// </summary>
		private int _timeout = 30;

		protected DataBaseQuery()
		{
		}

		protected DataBaseQuery( string name, string sourceContext, string statement )
			: base( name, sourceContext, statement )
		{
		}

		[XmlAttribute]
		[DefaultValue( 30 )]
		public int Timeout
		{
			get { return _timeout; }
			set { _timeout = value; }
		}
	}

	public class SqlQuery : DataBaseQuery
	{
		public SqlQuery()
		{
		}

		public SqlQuery( string name, string sourceContext, string statement )
			: base( name, sourceContext, statement )
		{
		}
	}

	public class RqlQuery : DataBaseQuery
	{
		public RqlQuery()
		{
		}

		public RqlQuery( string name, string sourceContext, string statement )
			: base( name, sourceContext, statement )
		{
		}

		[XmlAttribute]
		public string Database { get; set; }

		[XmlAttribute]
		public string Schema { get; set; }

		[XmlAttribute]
		public string Table { get; set; }

		[XmlAttribute]
		[DefaultValue( 0 )]
		public int Top { get; set; }

		/// <summary>
		/// Marked XmlIgnore, so this and the next two properties hold runtime state only, and an
		/// XML round trip such as ReportDefinition.Clone drops them.
		/// </summary>
		[XmlIgnore]
		public string GeneratedSql { get; set; }

		[XmlIgnore]
		public bool UseColumnInformation { get; set; }

		[XmlIgnore]
		public string Isolation { get; set; }
	}

	public class RqlLookupQuery : RqlQuery
	{
		public RqlLookupQuery()
		{
		}

		/// <summary>
		/// The statement is null here, because the lookup is described by Dimension and the
		/// optional Attribute instead.
		/// </summary>
		public RqlLookupQuery( string name, string sourceContext, string dimension, string attribute = null )
			: base( name, sourceContext, null )
		{
			Dimension = dimension;
			Attribute = attribute;
		}

		/// <summary>
		/// Gets or sets the dimension name.
		/// </summary>
		[XmlAttribute]
		public string Dimension
		{
			get;
			set;
		}

		[XmlAttribute]
		public string Attribute
		{
			get;
			set;
		}

		[XmlAttribute]
		public string FilterAttribute
		{
			get;
			set;
		}

		[XmlAttribute]
		[DefaultValue( false )]
		public bool Group
		{
			get;
			set;
		}
	}

	public abstract class RemoteQuery : Query
	{
		/// <summary>
		/// Gets or sets the user name.
		/// </summary>
		[XmlAttribute]
		public string User { get; set; }

		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		[XmlAttribute]
		public string Password { get; set; }

		/// <summary>
		/// Gets or sets the URL address.
		/// </summary>
		public string URL { get; set; }

		protected RemoteQuery()
		{
		}
	}

	public class CsvQuery : RemoteQuery
	{
		public CsvQuery()
		{
		}
	}
}
