/*
 * Reads just the header of a saved definition without loading its content. Deserialize steps past
 * the ReportDefinition start tag and deserializes the next element as a ReportHeader, which relies
 * on Header being written first. The ShouldSerialize overrides make XmlSerializer write
 * ReportParameters and skip Parameters.
 */
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;

using WelraTro.Toolkit;
using System;

namespace WelraTro.Reporting.Report.Definition
{
	[XmlRoot( ElementName = "Header" )]
	public class ReportHeader : DefinitionHeader
	{
		public static ReportHeader Deserialize( string fileName )
		{
			using ( Stream stream = new FileStream( fileName, FileMode.Open, FileAccess.Read ) )
				return Deserialize( stream );
		}

		public static ReportHeader Deserialize( Stream stream )
		{
			Stopwatch timer = new Stopwatch();
			timer.Start();
			var xtr = XmlUtils.CreateTextReader( stream );
			xtr.ReadStartElement( "ReportDefinition" );
			xtr.GetAttribute( "Version" );
			var header = XmlUtils.Deserialize<ReportHeader>( xtr );
			Logger.Performance.LogVerbose( "Deserialize Header: {0}", StringUtils.ToString( timer ) );
			return header;
		}

		public override bool ShouldSerializeParameters()
		{
			return false;
		}

		public override bool ShouldSerializeReportParameters()
		{
			return true;
		}
	}
}
