/*
 * Holds a report's table sources either in plain form or as an encrypted byte blob, which
 * XmlSerializer writes through the XmlInclude of EncryptedReportContent. Encrypt serializes the
 * plain content to XML and encrypts it into a new EncryptedReportContent. Decrypt reverses this by
 * decrypting and deserializing, while plain content returns itself from Decrypt.
 */
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Report.Definition
{
	[XmlRoot( ElementName = "Content" )]
	[XmlInclude( typeof( EncryptedReportContent ) )]
	public class ReportContent
	{
		private TableSourceCollection _tableSources = null;

		/// <summary>
		/// Gets or sets whether a license is required for execution.
		/// </summary>
		[DefaultValue( false )]
		public bool RequireLicense { get; set; }

		public TableSourceCollection TableSources
		{
			get
			{
				// Created lazily and only for plain content, so encrypted content returns null
				// here.
				if ( !IsEncrypted && _tableSources == null )
					_tableSources = new TableSourceCollection();
				return _tableSources;
			}
		}

		[XmlIgnore]
		public virtual bool IsEncrypted
		{
			get
			{
				return false;
			}
		}

		internal ReportContent Encrypt( string password )
		{
			if ( IsEncrypted )
				return this;

			using ( var src = new MemoryStream() )
			using ( var dest = new MemoryStream() )
			{
				XmlUtils.Serialize( this, src );
				// Rewinds so Crypto.Encrypt reads the serialized XML from its start.
				src.Position = 0;
				Crypto.Encrypt( src, dest, password );
				dest.Close();
				// The wrapper's own RequireLicense is false, because the real flag travels inside
				// the encrypted XML and ReportDefinition.DecryptContent copies it back out.
				return new EncryptedReportContent
				{
					RequireLicense = false,
					Data = dest.ToArray()
				};
			}
		}

		internal virtual ReportContent Decrypt( string password )
		{
			return IsEncrypted
				? null
				: this;
		}
	}

	public sealed class EncryptedReportContent : ReportContent
	{
		/// <summary>
		/// Gets or sets the encrypted content data.
		/// </summary>
		public byte[] Data { get; set; }

		public override bool IsEncrypted
		{
			get
			{
				return true;
			}
		}

		internal override ReportContent Decrypt( string password )
		{
			var timer = System.Diagnostics.Stopwatch.StartNew();

			using ( MemoryStream ms = new MemoryStream( Data ) )
			using ( MemoryStream out_ms = new MemoryStream() )
			{
				Crypto.Decrypt( ms, out_ms, password );
				out_ms.Position = 0;
				ReportContent content = XmlUtils.Deserialize<ReportContent>( out_ms );
				Logger.Performance.LogVerbose( "Decrypted definition in " + StringUtils.ToString( timer ) );
				return content;
			}
		}
	}
}
