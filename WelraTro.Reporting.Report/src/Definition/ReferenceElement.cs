/*
 * Anchors a definition reference at a row and column held in an ItemBounds and tags it with a
 * ReferenceType. Row and Column are written as attributes but stored inside the bounds, which is
 * itself XmlIgnore. The bounds must therefore exist before XML sets them, and each constructor
 * supplies one.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
	public class ReferenceElement : DefinitionElement, IBoundable
	{
		private ItemBounds _bounds = null;

		#region Ctor

		public ReferenceElement()
			: this( new ItemBounds(), ReferenceType.Auto )
		{ }

		/// <summary>
		/// Builds a new ItemBounds from the source's bounds, and Container is not carried over, so
		/// a copy starts detached.
		/// </summary>
		public ReferenceElement( ReferenceElement src )
			: this( new ItemBounds( src.Bounds ), src.Type )
		{ }

		public ReferenceElement( ItemBounds bounds, ReferenceType type )
		{
			_bounds = bounds;
			Type = type;
		}

		#endregion

		#region IDefinitionElement

		public override DefinitionElement Clone()
		{
			return new ReferenceElement( this );
		}

		/// <summary>
		/// Row, Column, Range and ToString all read through Bounds, so they need it non-null, and
		/// this sets it to null.
		/// </summary>
		public override void Dispose()
		{
			if ( _bounds != null )
				_bounds.Dispose();
			_bounds = null;
			Container = null;
		}

		public override string ToString()
		{
			return string.Format( "Ref {0}/{1} {2}", Row, Column, Type );
		}

		#endregion

		#region Public

		[XmlIgnore]
		public ItemBounds Bounds
		{
			get { return _bounds; }
			set { _bounds = value; }
		}

		[XmlAttribute]
		public int Column
		{
			get { return _bounds.Column; }
			set { _bounds.Column = value; }
		}

		[XmlAttribute]
		public int Row
		{
			get { return _bounds.Row; }
			set { _bounds.Row = value; }
		}

		[XmlAttribute]
		[DefaultValue( ReferenceType.Auto )]
		public ReferenceType Type { get; set; }

		public string Range
		{
			get { return Excel.ExcelAddress.ToRangeString( Row, Column ); }
		}

		[XmlIgnore]
		public DefinitionItem Container { get; set; }

		/// <summary>
		/// Cross counts as both a row and a column reference, so IsRow and IsColumn can both be
		/// true.
		/// </summary>
		public bool IsRow
		{
			get { return Type == ReferenceType.Row || Type == ReferenceType.Cross; }
		}

		public bool IsColumn
		{
			get { return Type == ReferenceType.Column || Type == ReferenceType.Cross; }
		}

		#endregion
	}
}
