/*
 * Base for mappings that point at one worksheet cell held in ItemBounds. Value turns the bounds
 * into an A1 string and back, so the bounds reach XML through Value, which is why Bounds is
 * ignored. ErrorText and DisplayText read the same bounds.
 */
using System.Diagnostics;
using System.Xml.Serialization;
using WelraTro.Reporting.Report.Excel;

namespace WelraTro.Reporting.Report.Definition
{
	[DebuggerDisplay("{Prefix, nq}{Value, nq}")]
	public abstract class ReferenceAttributeMapping : AttributeMapping, IBoundable
	{
		private ItemBounds _bounds;

		/// <summary>
		/// Starts with empty Cell bounds, so Value is null and DisplayText shows the placeholder
		/// until a reference is set.
		/// </summary>
		protected ReferenceAttributeMapping() : this(new ItemBounds { Type = DefinitionItemType.Cell }) {  }
		protected ReferenceAttributeMapping(ItemBounds bounds) { Bounds = bounds; }

		protected abstract string Prefix { get; }
		
		public override string Value
		{
			get
			{
				if (_bounds != null && !_bounds.IsEmpty)
                    return  ExcelAddress.ToRangeString(_bounds.Row, _bounds.Column, _bounds.AbsRow, _bounds.AbsColumn);
				
				return null;
			}
			set
			{
				if (string.IsNullOrWhiteSpace(value))
					_bounds = new ItemBounds {Type = DefinitionItemType.Cell};
				else
				{
					// A malformed address makes ExcelRange throw ArgumentException. Only the first
					// area's row, column and $ flags are kept. For example, "$B$3" gives row 3,
					// column 2, both flags true, and the getter gives "$B$3" again.
					var range = new ExcelRange(value);
                    _bounds = new ItemBounds(DefinitionItemType.Cell, range.Row, range.Column, 0, false, false);
					_bounds.AbsColumn = range.AbsColumn;
					_bounds.AbsRow = range.AbsRow;
				}
			}
		}

		[XmlIgnore]
		public ItemBounds Bounds
		{
			get { return _bounds;}
			set { _bounds = value;}
		}

		public override string ErrorText
		{
			get
			{
				// A null Value gives an empty range that is not valid, so this returns "No
				// reference".
				if (!ExcelRange.IsValidAddress(Value))
					return "No reference";
				
				return null;
			}
		}

		public override string DisplayText
		{		
			get 
			{
				if (Bounds == null || Bounds.IsEmpty)
					return Prefix + "<cell reference>";
				
				return Prefix + ExcelAddress.ToRangeString(Bounds.Row, Bounds.Column, Bounds.AbsRow, Bounds.AbsColumn);
			}
		}
	}
}
