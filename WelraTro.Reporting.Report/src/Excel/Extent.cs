using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace WelraTro.Reporting.Report.Excel
{
	/// <summary>
	/// Stores an ordered pair of integers, which specify a Width and Height.
	/// </summary>
	public struct Extent 
	{
		/// <summary>Default Extent with 0 size on both axes.</summary>
		public static readonly Extent Empty = new Extent();

		/// <summary> Initializes a new instance of <see cref="Extent">Extent</see> class.</summary>
		/// <param name="width">Extent Width.</param>
		/// <param name="height">Extent Height.</param>
	    public Extent(int width, int height)
			: this()
		{
			Width = width;
			Height = height;
		}

		/// <summary>
		/// Gets or sets the horizontal component of this Extent.
		/// </summary>
		public int Width { get; set;  }
		
		/// <summary>
		/// Gets or sets the vertical component of this Extent.
		/// </summary>
        public int Height { get; set;  }

		/// <summary>Tests whether this Extent has zero width and height.</summary>
		public bool IsEmpty => (Width == Empty.Width) && (Height == Empty.Height);

		/// <summary>Adds two extents together.</summary>
		public static Extent operator +(Extent sz1, Extent sz2)
		{
			return Add(sz1, sz2);
		}
		
		/// <summary>Subtracts two Extents.</summary>
		public static Extent operator -(Extent sz1, Extent sz2)
		{
			return Subtract(sz1, sz2);
		}
		
		/// <summary>Tests whether sz1 is equal to sz2.</summary>
		public static bool operator ==(Extent sz1, Extent sz2)
		{
			return ((sz1.Width == sz2.Width) && (sz1.Height == sz2.Height));
		}

		/// <summary>Tests whether sz1 is not equal to sz2.</summary>
		public static bool operator !=(Extent sz1, Extent sz2)
		{
			return (sz1 == sz2) == false;
		}

		/// <summary>Converts an Extent to a Position.</summary>
		public static explicit operator Position(Extent extent)
		{
			// Width becomes Column and Height becomes Row. The Position constructor takes the row
			// first.
			return new Position(extent.Height, extent.Width);
		}

		/// <summary> Combines two Extent structures into a single Extent structure.</summary>
	    public static Extent Add(Extent ex1, Extent ex2)
		{
			return new Extent(ex1.Width + ex2.Width, ex1.Height + ex2.Height);
		}

		/// <summary> Subtracts one Extent structure from another.</summary>
		public static Extent Subtract(Extent ex1, Extent ex2)
		{
			return new Extent(ex1.Width - ex2.Width, ex1.Height - ex2.Height);
		}

		/// <summary> Specifies whether this object is identical to another.</summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="TODO: Need to validate obj")]
		public override bool Equals(object obj)
		{
			if (!(obj is Extent)) 
				return false;
			
			var ex = (Extent) obj;
			
			return ((ex.Width == Width) && (ex.Height == Height));
		}

		/// <summary>
		/// Return the unique hash code for this Extent.
		/// </summary>
        [SuppressMessage("Microsoft.Design", "CA1046:DoNotOverloadOperatorEqualsOnReferenceTypes", Justification="Extent is a value type.")]
        public override int GetHashCode()
		{
			unchecked 
			{
				// Swapped sizes such as 2x3 and 3x2 produce the same hash.
				return Width ^ Height;
			}
		}
		
		/// <summary>Converts this Extent to human readable format.</summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification="string.format is ok to use parameters as non-intl strings.")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId="System.String.Format(System.String,System.Object,System.Object)", Justification = "string.format is ok to use parameters as non-intl strings.")]
        public override string ToString()
		{
			// The output uses the current culture, so the number formatting can vary by machine.
			return string.Format(CultureInfo.CurrentCulture, "{{Width={0}, Height={1}}}", Width, Height);
		}
	}
}
