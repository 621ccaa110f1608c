/*
 * Represents a KPI as a module tree node whose ModuleInfo is always built as a numeric measure in
 * the "KPI" dimension. The Kpi constructor and CreateKpi convert between the node and the flat Kpi
 * record, and Clone copies by going through both. Static helpers check names against the
 * characters that {path.name} references reserve.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Text;

namespace WelraTro.Reporting
{
	public class KpiNode : ModuleNode
	{
		public const string DataFormat = "KpiNode";

		public const string DimensionName = "KPI";

		public string Formula { get; set; }

		public ExpressionSetReference DefaultExpressionSet { get; set; }

		public string Measure { get; set; }

		public string DefaultFactset { get; set; }

		public string Description { get; set; }

		public KpiFormulaMode KpiFormulaMode { get; set; }

		public bool ContainsPeriodFunction { get; set; }

		/// <summary>
		/// A node is valid only with a non-blank display name and formula; Expressions mode also
		/// needs a non-blank measure, while other modes accept an empty one.
		/// </summary>
		[XmlIgnore]
		public bool IsValid
		{
			get
			{
				if (string.IsNullOrWhiteSpace(DisplayName))
					return false;

				if (string.IsNullOrWhiteSpace(Formula))
					return false;

				if (this.KpiFormulaMode == KpiFormulaMode.Expressions && string.IsNullOrWhiteSpace(Measure))
					return false;

				return true;
			}
		}

		public KpiNode()
		{
		}

		public KpiNode(string name, string displayName) : base(name, displayName, DimensionName, null, ModuleAttributeType.Measure, ModuleAttributeDataType.Number, DefaultableBoolean.Default, ModuleStorageType.None)
		{
		}

		/// <summary>
		/// The chained base constructors build a ModuleInfo with a null formula, Measure attribute
		/// type, Number data type and no storage. The remaining fields are then copied, and the
		/// expression set reference is cloned so the node and the record do not share it.
		/// </summary>
		public KpiNode(Kpi kpi) : this(kpi.Name, kpi.DisplayName)
		{
			Name = kpi.Name;
			DisplayName = kpi.DisplayName;
			Formula = kpi.Formula;
			if (kpi.DefaultExpressionSet != null)
				DefaultExpressionSet = kpi.DefaultExpressionSet.Clone();
			DefaultFactset = kpi.DefaultFactset;
			Measure = kpi.Measure;
			Description = kpi.Description;
			KpiFormulaMode = kpi.KpiFormulaMode;
			ContainsPeriodFunction = kpi.ContainsPeriodFunction;
		}

		/// <summary>
		/// Copies only the fields that CreateKpi carries, so child nodes, Deprecated and
		/// SequenceNumber are not carried over.
		/// </summary>
		public override ItemNode Clone()
		{
			return new KpiNode(CreateKpi());
		}

		public Kpi CreateKpi()
		{
			var kpi = new Kpi
			{
				Name = Name,
				DisplayName = DisplayName,
				Description = Description,
				Formula = Formula,
				Measure = Measure,
				KpiFormulaMode = KpiFormulaMode,
				ContainsPeriodFunction = ContainsPeriodFunction,
				DefaultFactset = DefaultFactset
			};
			if (DefaultExpressionSet != null)
				kpi.DefaultExpressionSet = DefaultExpressionSet.Clone();
			return kpi;
		}

		protected static readonly char[] InvalidChars = new char[] {'{', '}', '(', ')', '.'};

		/// <summary>
		/// Null and empty names fail, and so does any name containing a brace, a parenthesis or
		/// '.', such as "Net.Sales" or "Margin(%)".
		/// </summary>
		public static bool IsValidName(string name)
		{
			return !string.IsNullOrEmpty(name) && name.IndexOfAny(InvalidChars) <= -1;
		}

		public static string GetValidName(string name)
		{
			return !string.IsNullOrEmpty(name) ? name.Trim().Remove(InvalidChars).Replace('.', '_').Trim() : name;
		}

		#region IDisplayNameProvider Members

		public override string GetDisplayName()
		{
			return !string.IsNullOrEmpty(DisplayName) ? DisplayName : Name;
		}

		#endregion
	}

	/// <summary>
	/// Add sets each clone's Container to this collection.
	/// </summary>
	public class KpiNodeCollection : ItemNodeCollection
	{
		public void CopyFrom(KpiNodeCollection source)
		{
			foreach (var kpi in source)
				Add(kpi.Clone());
		}
	}
}
