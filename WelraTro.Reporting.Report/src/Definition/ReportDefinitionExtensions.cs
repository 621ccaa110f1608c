/*
 * Query helpers over a definition's layouts and parameters, each returning a lazily evaluated
 * sequence. GetAllLayoutDefinitions flattens every Excel mapping that has a layout. The other
 * helpers gather the dimension names, expression paths and attributes used by a layout's items,
 * without duplicates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WelraTro.Reporting.Rql;


namespace WelraTro.Reporting.Report.Definition
{
	public static class ReportDefinitionExtensions
	{
		public static IEnumerable<LayoutDefinition> GetAllLayoutDefinitions( this ReportDefinition def )
		{
			// A null Excel list yields an empty sequence rather than throwing.
			return def.Excel == null ? Enumerable.Empty<LayoutDefinition>() : (
				def.Excel.SelectMany( exmap =>
					exmap.Mappings.Where( m => m.HasLayout ) )
						.Select( map => map.LayoutDefinition )
			);
		}

		public static IEnumerable<string> GetUsedDimensionNames( this LayoutDefinition definition )
		{
			return definition.Items.SelectMany( i => i.GetUsedDimensionNames() ).Distinct();
		}

		public static IEnumerable<string> GetUsedExpressionPaths( this LayoutDefinition definition )
		{
			// Braces are stripped before Distinct, so "{Sales}" and "Sales" count once.
			return definition.Items.SelectMany( i => i.GetUsedExpressionSets().Select( path => path.Replace( "{", string.Empty ).Replace( "}", string.Empty ) ) ).Distinct();
		}

		public static IEnumerable<(string dimensionName, string attribute)> GetUsedAttributes( this LayoutDefinition definition )
		{
			// Tuples compare by value, so Distinct removes repeated dimension and attribute pairs.
			return definition.Items.SelectMany( i => i.GetUsedAttributes() ).Select( a => (a.DimensionName, a.Name) ).Distinct();
		}

		public static IEnumerable<Parameter> GetLoopParameters( this ReportDefinition def )
		{
			return def.Header.Parameters.Where( p => !string.IsNullOrEmpty( p.Loop ) );
		}
	}
}
