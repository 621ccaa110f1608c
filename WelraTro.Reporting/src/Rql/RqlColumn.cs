/*
 * Renders a dimension attribute column: the alias, then the aggregation keyword in aggregated
 * mode, then a parenthesized body of attribute text, function, factor, sort order and ALL flag.
 * The static map from every RqlAggregation value to its keyword is built once, when the type is
 * first used. Equality builds on the sortable comparison and adds Aggregate and All, while the
 * hash comes from the aggregated text.
 */
using System.Collections.Generic;

namespace WelraTro.Reporting.Rql
{
	public class RqlColumn : RqlSortable, IRqlAggregatable
	{
		internal static readonly Dictionary<RqlAggregation, string> AggregationStrings;

		static RqlColumn()
		{
			AggregationStrings = new Dictionary<RqlAggregation, string>();
			foreach (RqlAggregation e in System.Enum.GetValues(typeof (RqlAggregation)))
			{
				// Average maps to "AVG" and None maps to "MAX"; every other value maps to its own
				// name in upper case.
				AggregationStrings.Add(e, e == RqlAggregation.Average ? "AVG" : (e == RqlAggregation.None ? RqlAggregation.Max : e).ToString().ToUpper());
			}
		}

		public RqlColumn()
		{ }

		public RqlColumn(string dim, string attr)
			: base(dim, attr)
		{ }

		public RqlColumn(string dim, string attr, RqlAggregation aggr) : base(dim, attr)
		{
			Aggregate = aggr;
		}

		public RqlColumn(AttributeInfo mi, RqlAggregation aggr) : base(mi)
		{
			Aggregate = aggr;
		}

		[System.Xml.Serialization.XmlAttribute]
		public RqlAggregation Aggregate { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public bool All { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public double Factor { get; set; }

		public string FactorDimensionName { get; set; }

		public string FactorAttributeName { get; set; }

		/// <summary>
		/// Extra parameters for aggregation
		/// </summary>
		public string Arguments { get; set; }

		/// <summary>
		/// Not written by the XML serializer, so it is lost on a round trip.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public int SequenceNumber { get; set; }

		public override System.Text.StringBuilder ToString(System.Text.StringBuilder buf, bool aggregated)
		{
			AppendAlias(buf);
			if (aggregated)
			{
				AppendAggregation(buf);
			}
			buf.Append('(');
			base.ToString(buf);
			AppendFunction(buf);
			AppendFactor(buf);
			AppendSortOrder(buf);
			AppendAll(buf);
			buf.Append(')');
			return buf;
		}

		private void AppendFactor(System.Text.StringBuilder buf)
		{
			if (!string.IsNullOrWhiteSpace(FactorDimensionName) && !string.IsNullOrWhiteSpace(FactorAttributeName))
				buf.Append($"*[{FactorDimensionName}].[{FactorAttributeName}]");
			// A Factor of zero (the default) adds nothing; a Factor of 1000 adds "/1000", and the
			// invariant culture keeps a '.' decimal separator whatever the thread culture.
			if (System.Math.Abs(Factor) > double.Epsilon)
				buf.Append("/" + Factor.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		private void AppendAggregation(System.Text.StringBuilder buf)
		{
			// The dictionary indexer throws KeyNotFoundException for a value cast into the enum
			// that is not one of its defined members.
			buf.Append(AggregationStrings[Aggregate]);
		}

		private void AppendAll(System.Text.StringBuilder buf)
		{
			if (All)
			{
				buf.Append(", ALL");
			}
		}

		public override int GetHashCode()
		{
			// The hash is taken from the text rendered in aggregated form, so two columns that
			// render the same text hash alike.
			return ToString(true).GetHashCode();
		}

		public override bool Equals(object obj)
		{
			RqlColumn c = obj as RqlColumn;
			return !ReferenceEquals(c, null) && Equals((RqlSortable)c) && Aggregate == c.Aggregate && All == c.All;
		}

		public override object Accept(IRqlStatementVisitor visitor)
		{
			return visitor.VisitRqlColumn(this);
		}
	}
}
