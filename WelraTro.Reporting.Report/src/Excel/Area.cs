// Rectangle of cells (X = column, Y = row) that ExcelRange is built from; Right/Bottom are exclusive.
using System;

namespace WelraTro.Reporting.Report.Excel
{
	/// <summary>
	/// A mutable value type for a cell rectangle with half-open bounds. X and Y are the first
	/// column and row, and Right and Bottom are the first ones outside. So Area(1, 1, 3, 2) covers
	/// columns 1 to 3 and rows 1 to 2.
	/// </summary>
	public struct Area
	{
		public Area(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public int X { get; set; }

		public int Y { get; set; }

		public int Width { get; set; }

		public int Height { get; set; }

		public int Left => X;

		public int Top => Y;

		public int Right => X + Width;

		public int Bottom => Y + Height;

		/// <summary>
		/// Position takes the row first.
		/// </summary>
		public Position Position => new Position(Y, X);

		public Extent Size => new Extent(Width, Height);

		/// <summary>
		/// Because Area is a struct, calling this on a copy leaves the original unchanged.
		/// </summary>
		public void Offset(int dx, int dy)
		{
			X += dx;
			Y += dy;
		}

		public void Inflate(int width, int height)
		{
			// Grows on every side: Area(5, 5, 2, 2).Inflate(1, 1) becomes Area(4, 4, 4, 4).
			X -= width;
			Y -= height;
			Width += 2 * width;
			Height += 2 * height;
		}

		public bool Contains(int x, int y)
		{
			return X <= x && x < Right && Y <= y && y < Bottom;
		}

		public bool Contains(Area area)
		{
			return X <= area.X && area.Right <= Right && Y <= area.Y && area.Bottom <= Bottom;
		}

		public bool IntersectsWith(Area area)
		{
			return area.X < Right && X < area.Right && area.Y < Bottom && Y < area.Bottom;
		}

		public static Area Union(Area a, Area b)
		{
			int x = Math.Min(a.X, b.X);
			int y = Math.Min(a.Y, b.Y);
			return new Area(x, y, Math.Max(a.Right, b.Right) - x, Math.Max(a.Bottom, b.Bottom) - y);
		}
	}
}
