/*
 * Represents integer grid coordinates and interns them. GetCell packs (x, y) into an int key and
 * returns the single Cell stored for that key in a static dictionary, so equal coordinates always
 * give the same object. Translation, flipping and rotation all build their results through
 * GetCell.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Core.Game
{
	public class Cell
	{
		private static readonly Dictionary<int,Cell> _cells;
		public static readonly Cell Empty;

        public readonly int X;
		public readonly int Y;

		static Cell()
		{
			_cells = new Dictionary<int,Cell>();
			Empty = GetCell(0,0);
		}

		private Cell (int x, int y)
		{
			if (x>((1<<15)-1)) throw new ArgumentOutOfRangeException("x");
			if (y>((1<<15)-1)) throw new ArgumentOutOfRangeException("y");

            X = x;
			Y = y;
		}

		public override int GetHashCode()
		{
			return GetCoordHash(X,Y);
		}

		/// <summary>
		/// Puts the sign bits of x and y into bits 31 and 30, and the low 15 bits of each into bits
		/// 15–29 and 0–14. Example: (3, 5) gives (3 &lt;&lt; 15) | 5 = 98309.
		/// </summary>
		private static int GetCoordHash (int x, int y)
		{
			
			int ret = 0;
			if ((x & int.MinValue) != 0)
				ret |= 1;
			// The flag bits record the signs of x and y.
			ret <<= 1;
			if ((y & int.MinValue) != 0)
				ret |= 1;
			ret <<= 1;
			x &= (1<<15)-1;
			y &= (1<<15)-1;

			return (ret << 29) | ((x & ((1<<15)-1)) << 15) | y;
		}

		public override string ToString ()
		{
			return string.Format ("[{0}:{1}]",X,Y);
		}

		public Cell Translated(Cell otherCell)
		{
			return GetCell(X+otherCell.X, Y+otherCell.Y);
		}

		public Cell Translated(int tx, int ty)
		{
			return GetCell(X+tx, Y+ty);
		}

		public double Distance(Cell v)
		{
			return Distance(v.X, v.Y);
		}

		public double DistanceSqr(Cell cell)
		{
			return DistanceSqr(cell.X,cell.Y);
		}

		public double Distance(double x, double y)
		{
			double Sqr=DistanceSqr(x,y);
			return Math.Sqrt(Sqr);
		}

		private double DistanceSqr(double x, double y)
		{
			double dx=X-x;
			double dy=Y-y;
			double Sqr=dx*dx+dy*dy;
			return Sqr;
		}

		public static Cell GetCell(int x, int y)
		{
			int hash=GetCoordHash(x,y);
			Cell c;
			if (!_cells.TryGetValue(hash,out c))
				_cells.Add(hash, c = new Cell(x,y));
			return c;
		}

		public Cell Flipped()
		{
			return GetCell(Y,X);
		}

		/// <summary>
		/// Sine and cosine are rounded to whole numbers, so quarter turns stay exact on the grid.
		/// Example: rad = π/2 gives s 1 and c 0, which turns (2, 0) around (0, 0) into (0, 2).
		/// </summary>
		public Cell RotatedAround(float centerX, float centerY, double rad)
		{
			double s=Math.Round(Math.Sin(rad));
			double c=Math.Round(Math.Cos(rad));

			double newX=centerX+(X-centerX)*c-(Y-centerY)*s;
			double newY=centerY+(X-centerX)*s+(Y-centerY)*c;
			return GetCell((int)newX,(int)newY);
		}
	}
}
