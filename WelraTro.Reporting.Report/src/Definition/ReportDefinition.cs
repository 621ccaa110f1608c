/*
 * Models a whole report definition as Header, Content and Excel mappings, with most properties
 * passing straight through to the header. Files, streams, byte arrays and text readers all funnel
 * into one Deserialize overload, which rejects an empty Id, records the file name and optionally
 * decrypts the content. EncryptContent and DecryptContent swap Content between plain and encrypted
 * form and carry the license flag across. Clone round-trips through XML, and UpgradeRequired tells
 * callers when ReportUpgrader must run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Diagnostics;

using WelraTro.Toolkit;

namespace WelraTro.Reporting.Report.Definition
{
	public class ReportDefinitionException : Exception
	{
		public ReportDefinitionException()
		{
		}

		public ReportDefinitionException( string message )
			: base( message )
		{
		}

		public ReportDefinitionException( string message, Exception innerException )
			: base( message, innerException )
		{
		}
	}

	public class ReportDefinition
	{
		/// <summary>
		/// Stamped into new definitions and written back by ReportUpgrader, and any other
		/// EngineVersion makes UpgradeRequired true.
		/// </summary>
		public const string CurrentVersion = "5.0.3";

		/// <summary>
		/// Chains with Guid.Empty, and Deserialize returns null for that Id, so a definition saved
		/// without assigning an Id does not load back.
		/// </summary>
		public ReportDefinition() : this( Guid.Empty )
		{
		}

		/// <summary>
		/// The Order values fix element order as Header, Content, Excel, and
		/// ReportHeader.Deserialize reads the header as the first child of the root.
		/// </summary>
		[XmlElement( Order = 0 )]
		public ReportHeader Header { get; set; } = new ReportHeader();

		[XmlElement( Order = 1 )]
		public ReportContent Content { get; set; } = new ReportContent();

		[XmlElement( Order = 2 )]
		public List<ExcelMapping> Excel { get; set; } = new List<ExcelMapping>();

		/// <summary>
		/// Property initializers run before this body, so Header already exists when its Id and
		/// EngineVersion are set.
		/// </summary>
		public ReportDefinition( Guid id )
		{
			Header.Id = id;
			Header.EngineVersion = CurrentVersion;
		}

		[XmlIgnore]
		public bool RequireLicense
		{
			get { return Header.RequireLicense; }
			set { Header.RequireLicense = value; }
		}

		[XmlIgnore]
		public Guid Id
		{
			get { return Header.Id; }
			set { Header.Id = value; }
		}

		[XmlIgnore]
		public TableSourceCollection TableSources
		{
			// Throws InvalidOperationException while Content is encrypted, instead of handing out
			// the encrypted content's null collection.
			get { return Content.IsEncrypted ? throw new InvalidOperationException( "Content is encrypted." ) : Content.TableSources; }
		}

		[XmlIgnore]
		public string Title
		{
			get { return Header.Title; }
			set { Header.Title = value; }
		}

		[XmlIgnore]
		public string Author
		{
			get { return Header.Author; }
			set { Header.Author = value; }
		}

		[XmlIgnore]
		public string Description
		{
			get { return Header.Description; }
			set { Header.Description = value; }
		}

		[XmlIgnore]
		public string Keywords
		{
			get { return Header.Keywords; }
			set { Header.Keywords = value; }
		}

		[XmlIgnore]
		public string Version
		{
			get { return Header.Version; }
			set { Header.Version = value; }
		}

		[XmlIgnore]
		public string EngineVersion
		{
			get { return Header.EngineVersion; }
			set { Header.EngineVersion = value; }
		}

		[XmlIgnore]
		public DateTime DateCreated
		{
			get { return Header.DateCreated; }
			set { Header.DateCreated = value; }
		}

		[XmlIgnore]
		public DateTime DateModified
		{
			get { return Header.DateModified; }
			set { Header.DateModified = value; }
		}

		[XmlIgnore]
		public DateTime? DatePublished
		{
			get { return Header.DatePublished; }
			set { Header.DatePublished = value; }
		}

		[XmlIgnore]
		public ParameterCollection Parameters
		{
			get { return Header.Parameters; }
		}

		[XmlIgnore]
		public string Name
		{
			// Empty when the definition came from a stream or reader, since those overloads record
			// an empty file name.
			get { return Path.GetFileNameWithoutExtension( FileName ); }
		}

		[XmlIgnore]
		public string FileName { get; set; }

		[XmlIgnore]
		public bool IsEncrypted
		{
			get { return Content.IsEncrypted; }
		}

		[XmlIgnore]
		public string PrimaryDataSourceName
		{
			get { return Header.PrimaryDataSourceName; }
		}

		[XmlIgnore]
		public string PrimaryIntegrationName
		{
			get { return Header.PrimaryIntegrationName; }
		}

		[XmlIgnore]
		public Guid PrimaryModelId
		{
			get { return Header.PrimaryModelId; }
		}

		[XmlIgnore]
		public bool UpgradeRequired
		{
			// A plain string comparison, so any differing EngineVersion, older or newer, counts as
			// needing an upgrade.
			get { return Header.EngineVersion != CurrentVersion; }
		}

		public void EncryptContent( string password )
		{
			// The header's license flag is copied into the content first so it is encrypted along
			// with it.
			Content.RequireLicense = Header.RequireLicense;
			Content = Content.Encrypt( password );
		}

		public void DecryptContent( string password )
		{
			// Decrypt on plain content returns the same object, so calling this on plain content
			// leaves it as is.
			Content = Content.Decrypt( password );
			Header.RequireLicense = Content.RequireLicense;
		}

		#region Serialization

		public ReportDefinition Clone()
		{
			// Only serialized members survive the round trip: FileName is set back by hand, and
			// other XmlIgnore state is lost.
			var clone = XmlUtils.DeserializeFromString<ReportDefinition>( XmlUtils.SerializeToString( this ) );
			clone.FileName = FileName;
			return clone;
		}

		public void Serialize( string fileName )
		{
			// Overwrites any existing file, and FileName is only updated after the write
			// completes.
			using ( var sw = new StreamWriter( fileName, false ) )
				XmlUtils.Serialize( this, sw );
			FileName = fileName;
		}

		public void Serialize( Stream stream )
		{
			XmlUtils.Serialize( this, stream );
            // Flushes and rewinds so the caller can read the XML from the start, which requires a
            // seekable stream.
            stream.Flush();
			stream.Position = 0;
		}

		public static ReportDefinition Deserialize( string fileName )
		{
			return Deserialize( fileName, null );
		}

		public static ReportDefinition Deserialize( string fileName, string decryptionKey )
		{
			using ( var sr = new StreamReader( fileName ) )
				return Deserialize( sr, fileName, decryptionKey );
		}

		public static ReportDefinition Deserialize( Stream stream )
		{
			return Deserialize( stream, null );
		}

		public static ReportDefinition Deserialize( Stream stream, string decryptionKey )
		{
			// Disposing the StreamReader also closes the stream passed in.
			using ( var sr = new StreamReader( stream ) )
				return Deserialize( sr, string.Empty, decryptionKey );
		}

		public static ReportDefinition Deserialize( byte[] data, string decryptionKey = null )
		{
			using ( MemoryStream stream = new MemoryStream( data ) )
				return Deserialize( stream, decryptionKey );
		}

		public static ReportDefinition Deserialize( TextReader reader )
		{
			return Deserialize( reader, null );
		}

		public static ReportDefinition Deserialize( TextReader reader, string decryptionKey )
		{
			return Deserialize( reader, string.Empty, decryptionKey );
		}

		public static ReportDefinition Deserialize( TextReader reader, string fileName, string decryptionKey )
		{
			var timer = Stopwatch.StartNew();
			var result = XmlUtils.Deserialize<ReportDefinition>( reader );
			// A definition whose Id is Guid.Empty yields null rather than an object.
			if ( result.Header.Id == Guid.Empty )
				return null;
			result.FileName = fileName;
			result.OnDeserializationComplete();
			// With no key, encrypted content stays encrypted, and TableSources throws until
			// DecryptContent is called.
			if ( result.IsEncrypted && decryptionKey != null )
				result.DecryptContent( decryptionKey );
			Logger.Performance.LogVerbose( "Deserialized definition in: {0}", StringUtils.ToString( timer ) );
			return result;
		}

		private void OnDeserializationComplete()
		{ }

		#endregion
	}
}
