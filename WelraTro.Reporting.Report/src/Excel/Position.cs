using System.Diagnostics.CodeAnalysis;

namespace WelraTro.Reporting.Report.Excel
{
	/// <summary>
	/// Stores an ordered pair of integers which specify a Column and Row. 
	/// </summary>
	public struct Position
	{
        /// <summary>
		/// Default Position instance. 
		/// </summary> 
		public static readonly Position Empty = new Position();

		/// <summary>
		/// The default value is (0,0), which equals Empty. The parser never produces a 0 index for
		/// a real cell.
		/// </summary>
		private int _column;
		private int _row;

		/// <summary>
		/// Initializes a new instance of the <see cref="Position">Position</see> class.
		/// </summary>
		/// <param name="row">Row of position.</param>
		/// <param name="column">Column of position.</param>
		public Position(int row, int column)
		{
			_row = row;
			_column = column;
		}

		/// <summary>Gets or sets the vertical component of this Position.</summary>
		public int Row
		{
			get { return _row; }
			set { _row = value; }
		}

		/// <summary>Gets or sets the horizontal component of this Position.</summary>
		public int Column
		{ 
			get { return _column; }
			set { _column = value; }
		}

		/// <summary>Tests whether this Position has a row and column of zero.</summary>
		public bool IsEmpty => (Row == 0) && (Column == 0);

		/// <summary>
		/// Converts a Position to an Extent.
		/// </summary>
		public static explicit operator Extent(Position pos)
		{
			return new Extent(pos.Column, pos.Row);
		}
		
		/// <summary>
		/// Uses the Add(Position,Extent) method to add a Position and a Extent.
		/// </summary>
		public static Position operator +(Position pos, Extent ext)
		{
			return Add(pos, ext);
		}
		
		/// <summary>
		/// Uses the Subtract(Position,Extent) method to subtract a Position and a Extent.
		/// </summary>
		public static Position operator -(Position pos, Extent ext)
		{
			return Subtract(pos, ext);
		}
		
		/// <summary>
		/// Tests whether two Position structures are equivalent. 
		/// </summary>
		public static bool operator ==(Position left, Position right)
		{
			return (left.Column == right.Column) && (left.Row == right.Row);
		}

		/// <summary>
		/// Tests whether two Position structures are not equivalent. 
		/// </summary>
		public static bool operator !=(Position left, Position right)
		{
			return !(left == right);
		}

		/// <summary>
		/// Translate the specified Position by the specified Extent. 
		/// </summary>
		public static Position Add(Position pos, Extent ext)
		{
			return new Position(pos.Row + ext.Height, pos.Column + ext.Width);
		}
		
		/// <summary>
		/// Translate the specified Position by the specified Extent. 
		/// </summary>
		public static Position Subtract(Position pos, Extent ext)
		{
			return new Position(pos.Row - ext.Height, pos.Column - ext.Width);
		}

		/// <summary>
		/// Specifies whether this Position statisfies another Position.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="TODO: Need to validate needs of this code")]
		public override bool Equals(object obj)
		{
			if (!(obj is Position)) 
				return false;

			var pos = (Position) obj;
			
			return (pos.Column == Column) && (pos.Row == Row);
		}

		/// <summary>
		/// Return the unique hash code for this position. 
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1046:DoNotOverloadOperatorEqualsOnReferenceTypes", Justification = "Position is a value type.")]
		public override int GetHashCode()
		{
			unchecked {
				// Swapped coordinates such as (2,3) and (3,2) produce the same hash.
				return Column ^ Row;
			}
		}
		
		/// <summary>
		/// Translate this Position by the specified dx and dy values. 
		/// </summary>
		public void Offset(int dx, int dy)
		{
			// This mutates the struct. Calling it on a copy, such as a value read from a list or a
			// property, has no effect on the stored value.
			Column = Column + dx;
			Row = Row + dy;
		}

		/// <summary>
		/// Translate this Position by the specified Position. 
		/// </summary>
		public void Offset(Position pos)
		{
			// The Position's Column is used as dx and its Row as dy.
			Offset(pos.Column, pos.Row);
		}
	}
}
