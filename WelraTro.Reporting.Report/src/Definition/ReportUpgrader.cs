/*
 * Brings an older report definition up to ReportDefinition.CurrentVersion in place. Upgrade parses
 * the stored engine version and runs, oldest first, each step whose threshold lies above it, so an
 * old report passes through every later step too. It then stamps the current version. The steps
 * read the resolver and period dimension from the shared context and append notes to
 * UpgradeMessages, which are logged at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;


namespace WelraTro.Reporting.Report.Definition
{
	/// <summary>
	/// FilterGroupResolver is needed only for reports older than 2.0, and PeriodDimension is needed
	/// by the parameter and period-function steps.
	/// </summary>
	public class ReportUpgraderContext
	{
		public IFilterGroupResolver FilterGroupResolver { get; set; }
		public AttributeInfo PeriodDimension { get; set; }
	}

	public class ReportUpgrader
	{
		private readonly ReportUpgraderContext _context;

		public ReportUpgrader( ReportUpgraderContext context )
		{
			_context = context;
		}

		public struct UpgradeMessage
		{
			public string Message;

			public override string ToString()
			{
				return Message;
			}

			public static implicit operator UpgradeMessage( string txt )
			{
				return new UpgradeMessage() { Message = txt };
			}
		}

		/// <summary>
		/// Notes accumulate across calls and are not cleared between upgrades.
		/// </summary>
		public ICollection<UpgradeMessage> UpgradeMessages { get; } = new List<UpgradeMessage>();

		public bool Upgrade( ReportDefinition def )
		{
			if ( !def.UpgradeRequired )
				return true;

			var timer = Stopwatch.StartNew();

			// EngineVersion must parse as a System.Version, or this constructor throws.
			Version version = new Version( def.EngineVersion );

			bool retVal = true;

			// Example: "4.2" is below 5.0, 5.0.1 and 5.0.2, so it runs the data-source, parameter,
			// period and reference steps, while "5.0.2" runs none of them but is still stamped.
			if ( version < new Version( 2, 0 ) )
			{
				if ( _context.FilterGroupResolver == null )
				{
					UpgradeMessages.Add( "Report too old. Upgrade is unavailable." );
					// Only the filter conversion is skipped: later steps still run and the version
					// is still stamped, so the false result is what reports this.
					retVal = false;
				}
				else
				{
					foreach ( var layout in def.GetAllLayoutDefinitions() )
						UpgradeFilters( layout.Items );
				}
			}

			if ( version < new Version( 5, 0 ) )
			{
				UpgradeDataSource( def );
				UpgradeParameters( def.Parameters );
			}

			if ( version < new Version( 5, 0, 1 ) )
			{
				UpgradePeriodFunctions( def );
			}

			if ( version < new Version( 5, 0, 2 ) )
			{
				UpgradeParameterReferences( def );
			}

			def.Header.EngineVersion = ReportDefinition.CurrentVersion;

			Logger.Global.LogVerbose( "Upgraded definition messages:\r\n" + string.Join( Environment.NewLine, UpgradeMessages ) );
			Logger.Performance.LogVerbose( "Upgraded definition in: {0}", StringUtils.ToString( timer ) );
			return retVal;
		}

		private void UpgradeDataSource( ReportDefinition definition )
		{
			// Only the first data source is renamed, and every table source is pointed at the new
			// name so its channel still matches.
			var ds = definition.Header.DataSources.FirstOrDefault();
			if ( ds == null ) // It's OK to not have datasource
				return;

			if ( ds.Name != "Source1" )
			{
				UpgradeMessages.Add( "Changing DataSource '" + ds.Name + "' to 'Source1'." );
				ds.Name = "Source1";
				foreach ( var tableSrc in definition.Content.TableSources )
				{
					tableSrc.DataSourceChannel = "Source1";
				}
			}
		}

		private void UpgradeParameters( ParameterCollection parameters )
		{
			foreach ( var param in parameters )
			{
				if ( param.HasSource )
				{
					// A parameter whose source attribute lies in the context's period dimension is
					// flagged as a period parameter.
					var periodKey = AttributeInfo.Parse( param.Source.Attribute, false );
					if ( _context.PeriodDimension.DimensionName == periodKey.DimensionName )
						param.IsPeriod = true;
				}
			}
		}

		private void UpgradePeriodFunctions( ReportDefinition def )
		{
			if ( def.Excel == null )
				return;

			foreach ( var mapping in def.Excel )
			{
				// Only the layout of the first mapping in each Excel entry is processed.
				UpgradePeriodFunctions( mapping.Mappings.First().LayoutDefinition.Items );
			}
		}

		private void UpgradePeriodFunctions( IEnumerable<DefinitionItem> items )
		{
			foreach ( var item in items )
			{
				switch ( item.Type )
				{
					case DefinitionItemType.Column:
					case DefinitionItemType.Row:
						if ( item.SelectionElement.Function == null )
							continue;

						ApplyPeriodFunction( item );
						break;

					case DefinitionItemType.Cell:
						// Cells just drop the function from every column group attribute, with no
						// filter rewrite.
						foreach ( var ga in item.SelectionElements.SelectMany( e => e.Columns ) )
						{
							ga.Function = null;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Moves a row or column group's period function into its period filter, but only when it
		/// has both a filter and a grouping on the period dimension. It takes the first matching
		/// filter group and reuses or creates an Equal filter on the period attribute. It then
		/// turns that filter's parameter into a period-function token, keeps it as the group's only
		/// filter and clears the function.
		/// </summary>
		private void ApplyPeriodFunction( DefinitionItem item )
		{
			var sel = item.SelectionElement;
			var periodDimension = _context.PeriodDimension.DimensionName;
			UpgradeMessages.Add( $"Processing group at {item.Bounds} with Period Function '{sel.Function.Name}'." );

			if ( sel.FilterGroups.FindDimensionFilters( new[] { periodDimension } ).Count == 0 )
			{
				UpgradeMessages.Add( $"No Period filter was found. No changes performed." );
				return;
			}

			if ( sel.FindGroupAttributes().All( ga => ga.DimensionName != periodDimension ) )
			{
				UpgradeMessages.Add( $"No Period grouping was found. No changes performed." );
				return;
			}

			var group = sel.FilterGroups.First( g => g.HasDimension( new[] { periodDimension } ) );
			if ( group.Filters.Count > 0 )
				UpgradeMessages.Add( $"Filters on Period: {Environment.NewLine}{group.Filters}" );

			var filter = group.Filters.Find( _context.PeriodDimension );
			if ( filter == null )
			{
				UpgradeMessages.Add( $"No filters on Period ID was found. Creating new." );
				filter = new ExpressionInfo( _context.PeriodDimension ) { Operator = RqlOperator.Equal };
			}

			var condition = filter.Condition;
			var parameterName = ExpressionTokens.GetParameterName( condition, false );
			var token = ExpressionTokens.GetPeriodFunctionToken( sel.Function.Name, parameterName );
			filter.Condition = token;
			UpgradeMessages.Add( $"Condition '{condition}' was changed to: {filter}" );
			group.Filters.Clear();
			group.Filters.Add( filter );
			sel.Function = null;
		}

		/// <summary>
		/// Each selected attribute becomes an And, Equal filter carrying its old condition, placed
		/// in the group the resolver names. The old dimension list is then emptied.
		/// </summary>
		private void UpgradeFilters( DefinitionItemCollection items )
		{
			foreach ( var i in items )
			{
				foreach ( var selem in i.SelectionElements )
				{
					foreach ( var sAttr in selem.Dimensions.SelectMany( sDim => sDim.Attributes ) )
					{
						var exInfo = new ExpressionInfo( sAttr )
						{
							LogicalOperator = RqlLogicalOperator.And,
							Operator = RqlOperator.Equal,
							Condition = sAttr.Condition
						};
						var groupName = _context.FilterGroupResolver.GetGroupName( sAttr );
						selem.FilterGroups.Add( groupName, exInfo );
					}

					selem.Dimensions.Clear();
				}
			}
		}

		private void UpgradeParameterReferences( ReportDefinition def )
		{
			var parameterNames = def.Parameters.Select( p => p.Name ).ToArray();

			var items = def.GetAllLayoutDefinitions().SelectMany( l => l.Items );

			foreach ( var p in def.Parameters )
			{
				// The default is rewritten as text, so a non-null default is stored back in its
				// string form.
				p.Default = UpgradeFormula( parameterNames, p.Default?.ToString() );
			}

			foreach ( var item in items )
			{
				foreach ( var element in item.SelectionElements )
				{
					foreach ( var info in element.FilterGroups.AllFilters )
					{
						info.Condition = UpgradeFormula( parameterNames, info.Condition );
					}
				}
			}
		}

		private string UpgradeFormula( string[] parameterNames, string filterCondition )
		{
			// Null conditions and an empty name list come back unchanged.
			if ( filterCondition == null || !parameterNames.Any() )
				return filterCondition;

			var escapedParameterNameOrConditions = string.Join( "|", parameterNames.Select( Regex.Escape ) );
			// Regex to match parameter patterns in the form {PARAMETER} or {@PARAMETER} where PARAMETER could be any of the parameters in the parameterNames parameter
			string matchParameterPattern = $@"(?<start>{{.*)(?<paramName>(?<!@|Parameters\.|\w)({escapedParameterNameOrConditions})(?!\w))(?<end>.*}})";

			while ( Regex.IsMatch( filterCondition, matchParameterPattern ) )
				filterCondition = Regex.Replace( filterCondition, matchParameterPattern, "${start}@${paramName}${end}" );

			return filterCondition;
		}
	}
}
