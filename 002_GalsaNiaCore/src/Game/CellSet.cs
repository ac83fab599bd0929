/*
 * A mutable set of Cells that represents a grid shape. It keeps a lazily computed bounding
 * rectangle: every mutator resets it to null and Bounds rebuilds it on demand. Cell overrides
 * GetHashCode but not Equals, so membership depends on GetCell returning one object per
 * coordinate. Each transformation works three ways: in place, on a Clone, or into a cleared target
 * set. Shapes are written either cell by cell or compactly as greedily grown rectangles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GalsaNia.Core.Game
{
	public class CellSet : IEnumerable<Cell>
	{
		/// <summary>
		/// Scratch list shared by every instance. The in-place transforms fill it with the current
		/// cells, rebuild the set from it, then clear it again.
		/// </summary>
		private static List<Cell> _copyHelper = new List<Cell>();

		/// <summary>
		/// Cached bounding box, where null means stale. Every method that changes the cells resets
		/// it to null.
		/// </summary>
		private Rectangle2D _bounds;
		private HashSet<Cell> _cells = new HashSet<Cell>();

		public CellSet(int x=0, int y=0, int width=0, int height=0)
		{
			Add(x, y, width, height);
		}

		public Rectangle2D Bounds
		{
			get
			{
				if (_bounds==null) 
					CalculateBounds();
				return _bounds;
			}
		}


		/// <summary>
		/// Scans all cells for the minimum and maximum coordinates; an empty set gets a 0,0,0,0
		/// rectangle. Example: cells (2,3) and (4,1) give x 2, y 1, width 3 and height 3.
		/// </summary>
		private void CalculateBounds ()
		{
			if (_cells.Count==0)
			{
				_bounds = new Rectangle2D(0,0,0,0);
				return;
			}

			int minX=int.MaxValue;
			int maxX=int.MinValue;
			int minY=int.MaxValue;
			int maxY=int.MinValue;
			foreach(Cell c in _cells)
			{
				if (c.X<minX) minX=c.X;
				if (c.X>maxX) maxX=c.X;
				if (c.Y<minY) minY=c.Y;
				if (c.Y>maxY) maxY=c.Y;
			}
			_bounds = new Rectangle2D(minX,minY,maxX-minX+1,maxY-minY+1);
		}

		/// <summary>
		/// Starts from cell (32766, 32766) and switches to a cell only when neither its X nor its Y
		/// is greater than the current pick. The result therefore depends on enumeration order:
		/// visiting (1,5) then (3,2) returns (1,5), while the reverse order returns (3,2).
		/// </summary>
		public Cell GetTopLeftCell()
		{
			if (_cells.Count==0)
			{
				return Cell.GetCell(0,0);
			}
			Cell left = Cell.GetCell((1<<15)-2, (1<<15)-2);
			foreach(Cell c in _cells)
			{
				if (c.X<=(left).X && c.Y<=(left).Y)
					left = c;
			}
			return left;
		}


		public int Count
		{
			get{ return _cells.Count; }
		}

		public void Clear()
		{
			_cells.Clear();
			_bounds=null;
		}

		/// <summary>
		/// Copies the cell set and keeps the cached bounds, which remain valid because the copy
		/// holds the same cells.
		/// </summary>
		public CellSet Clone()
		{
			var a = new CellSet();
			a._cells = new HashSet<Cell>(_cells);
			a._bounds = _bounds;
			return a;
		}

		public void Add(Cell cell)
		{
			Add(cell.X, cell.Y, 1, 1);
		}

		/// <summary>
		/// Adds every cell of the width-by-height block at (x, y). A zero or negative size adds
		/// nothing, and a cell already present is still stored once.
		/// </summary>
		public void Add(int x, int y, int width=1, int height=1)
		{
			for (int X=x;X<x+width;X++)
			{
				for (int Y=y;Y<y+height;Y++)
				{
					var cell = Cell.GetCell(X,Y);
					_cells.Add(cell);
				}
			}
			_bounds=null;
		}

		public void Remove(Cell cell)
		{
			Remove(cell.X, cell.Y, 1, 1);
		}

		public void Remove(int x, int y, int width=1, int height=1)
		{
			for (int X=x;X<x+width;X++)
			{
				for (int Y=y;Y<y+height;Y++)
				{
					var cell = Cell.GetCell(X, Y);
					if (_cells.Contains(cell))
						_cells.Remove(cell);
				}
			}
			_bounds=null;
		}

		/// <summary>
		/// The cells are copied out before the set is cleared, because a HashSet cannot be changed
		/// while it is being enumerated. Rebuilding from the copy also keeps moved cells from
		/// mixing with unmoved ones.
		/// </summary>
		public void Translate(int tx, int ty)
		{
			foreach(var c in _cells)
				_copyHelper.Add(c);
			_cells.Clear();
			foreach(var c in _copyHelper)
				_cells.Add(c.Translated(tx,ty));
			_copyHelper.Clear();
			_bounds=null;
		}

		public CellSet Translated(int tx, int ty)
		{
			var copy = Clone();
			copy.Translate(tx, ty);
			return copy;
		}

		/// <summary>
		/// Clears target, then fills it with this set's cells moved by (tx, ty); this set itself is
		/// left unchanged.
		/// </summary>
		public void TranslatedCopyTo(int tx, int ty, CellSet target)
		{
			target.Clear();
			foreach(var c in _cells)
				target.Add(c.Translated(tx,ty));
		}

		public void Flip()
		{
			foreach(var c in _cells)
				_copyHelper.Add(c);
			_cells.Clear();
			foreach(var c in _copyHelper)
				_cells.Add(c.Flipped());
			_copyHelper.Clear();
			_bounds=null;
		}

		public CellSet Flipped()
		{
			var copy = Clone();
			copy.Flip();
			return copy;
		}

		public void FlippedCopyTo(CellSet target)
		{
			target.Clear();
			foreach(var c in _cells)
				target.Add(c.Flipped());
		}

		public void RotateAround(float centerX, float centerY, double rad)
		{
			foreach(var c in _cells)
				_copyHelper.Add(c);
			_cells.Clear();
			foreach(var c in _copyHelper)
				_cells.Add(c.RotatedAround(centerX, centerY, rad));
			_copyHelper.Clear();
			_bounds=null;
		}

		public CellSet RotatedAround(float centerX, float centerY, double rad)
		{
			var copy = Clone();
			copy.RotateAround(centerX, centerY, rad);
			return copy;
		}

		public void RotatedAroundCopyTo(float centerX, float centerY, double rad, CellSet target)
		{
			target.Clear();
			foreach(var c in _cells)
				target.Add(c.RotatedAround(centerX, centerY, rad));
		}

		/// <summary>
		/// Checks the cached bounds before the hash lookup, recomputing them first if they are
		/// stale.
		/// </summary>
		public bool Contains(Cell vec)
		{
			return Bounds.Contains(vec) && _cells.Contains(vec);
		}

		/// <summary>
		/// Computes the arithmetic mean of the cell coordinates; for an empty set both results are
		/// 0f/0, which is NaN.
		/// </summary>
		public void CalcBarycenter(out float x, out float y)
		{
			x=0;
			y=0;
			foreach(var c in _cells)
			{
				x+=c.X;
				y+=c.Y;
			}
			x/=Count;
			y/=Count;
		}

		/// <summary>
		/// Collects the four-neighbour cells lying outside this set, each once. Example: the single
		/// cell (0,0) yields (-1,0), (1,0), (0,1) and (0,-1).
		/// </summary>
		public CellSet GetBorderingCells()
		{
			var borders = new CellSet();
			foreach(var c in _cells)
			{
				var left = Cell.GetCell(c.X-1,c.Y);
				if (!borders.Contains(left) && !Contains(left))
				{
					borders.Add(left);
				}
				var right = Cell.GetCell(c.X+1,c.Y);
				if (!borders.Contains(right) && !Contains(right))
				{
					borders.Add(right);
				}
				var up = Cell.GetCell(c.X,c.Y+1);
				if (!borders.Contains(up) && !Contains(up))
				{
					borders.Add(up);
				}
				var down = Cell.GetCell(c.X,c.Y-1);
				if (!borders.Contains(down) && !Contains(down))
				{
					borders.Add(down);
				}
			}
			return borders;
		}

		/// <summary>
		/// Keeps each cell that has at least one of its eight neighbours outside the set. For a
		/// solid 3x3 block, that is the eight outer cells but not the centre.
		/// </summary>
		public CellSet GetInnerRimCells()
		{
			var rimCells = new CellSet();
			var offXs=new int[]{ -1, 0, 1, -1, 1, -1,  0, 1};
			var offYs=new int[]{ -1,-1,-1,  0, 0,  1,  1, 1};
			foreach(var cell in _cells)
			{
				for(int i=0;i<offXs.Length;i++)
				{
					var offCell = Cell.GetCell(cell.X+offXs[i], cell.Y+offYs[i]);
					
					if (!rimCells.Contains(cell) && !Contains(offCell))
					{
						rimCells.Add(cell);
					}
				}
			}
			return rimCells;
		}

		/// <summary>
		/// Returns a unit offset pointing away from the first neighbour found in the set, checking
		/// left, right, up, down in that order. Returns null if none of the four is a member.
		/// Example: a cell whose left neighbour is a member gives (1, 0).
		/// </summary>
		public Cell GetNextCellInBorderDirection(Cell borderCell)
		{
			Cell cell=null;
			var left = Cell.GetCell(borderCell.X-1,borderCell.Y);
			var right = Cell.GetCell(borderCell.X+1,borderCell.Y);
			var up = Cell.GetCell(borderCell.X,borderCell.Y+1);
			var down = Cell.GetCell(borderCell.X,borderCell.Y-1);
				
			if (_cells.Contains(left))
			{
				cell = Cell.GetCell(+1, 0);
			}
			else if (_cells.Contains(right))
			{
				cell = Cell.GetCell(-1, 0);
			}
			else if (_cells.Contains(up))
			{
				cell = Cell.GetCell(0, -1);
			}
			else if (_cells.Contains(down))
			{
				cell = Cell.GetCell(0, 1);
			}
			return cell;
		}

		/// <summary>
		/// Scans every cell and returns at once on the very cell, a reference comparison that works
		/// because cells are interned. On ties it keeps the earlier cell, and it returns null for
		/// an empty set.
		/// </summary>
		public Cell GetClosest(Cell vec)
		{
			Cell closest = null;
			foreach(Cell c in _cells)
			{
				if (c==vec) return c;
				if (closest==null) closest=c;
				else
				if (closest.Distance(vec)>c.Distance(vec)) closest=c;
			}
			return closest;
		}
		public Cell GetClosest(float x, float y)
		{
			Cell closest = null;
			foreach(Cell c in _cells)
			{
				if (c.X==x && c.Y==y) return c;
				if (closest==null) closest=c;
				else
				if (closest.Distance(x,y)>c.Distance(x,y)) closest=c;
			}
			return closest;
		}

		public void Merge(CellSet other)
		{
			foreach(var c in other._cells.Where(each => !Contains(each)))
				_cells.Add(c);
			_bounds=null;
		}

		public bool Intersects(CellSet other)
		{
			return Bounds.Intersects(other.Bounds) && other.Any(Contains);
		}

		public bool Contains(CellSet other)
		{
			return Bounds.Contains(other.Bounds) && other.All(Contains);
		}

		/// <summary>
		/// Runs the cheap bounds test first. It then returns true if any cell of other is in this
		/// set or touches it on one of the four sides.
		/// </summary>
		public bool HasContactOrIntersects(CellSet other)
		{
			if (!Bounds.HasContactOrIntersects(other.Bounds)) return false;
			
			return other.Any(HasContactOrContains);
		}

		public bool HasContactOrContains(Cell cell)
		{
			return Contains(cell)
				|| (Bounds.HasContactOrContains(cell)
				&&  (   Contains(Cell.GetCell(cell.X+1,cell.Y))
				||      Contains(Cell.GetCell(cell.X-1,cell.Y))
				||      Contains(Cell.GetCell(cell.X,cell.Y+1))
				||      Contains(Cell.GetCell(cell.X,cell.Y-1))));
		}

		/// <summary>
		/// Format: a UInt32 count, followed by an Int16 X and Int16 Y for each cell.
		/// </summary>
		[Obsolete("Use SerializeCompact except for compatibility")]
		public void Serialize(BinaryWriter target)
		{
			target.Write((UInt32)_cells.Count);
			foreach(var c in _cells)
			{
				target.Write((Int16)c.X);
				target.Write((Int16)c.Y);
			}
		}

		[Obsolete("Use DeserializeCompact except for compatibility")]
		public void Deserialize(BinaryReader source)
		{
			_cells.Clear();
			UInt32 count = source.ReadUInt32();
			for (int i=0;i<count;i++)
			{
				_cells.Add(Cell.GetCell(source.ReadInt16(), source.ReadInt16()));
			}
			_bounds=null;
		}

		/// <summary>
		/// Format: one byte for the rectangle count, then for each rectangle a signed-byte X and Y
		/// and an unsigned-byte width and height. The casts keep only the low byte, so a round trip
		/// needs at most 255 rectangles, coordinates in -128..127 and sizes up to 255.
		/// </summary>
		public void SerializeCompact(BinaryWriter target)
		{
			var rects=GetLargestRectangles().ToArray();
			target.Write((Byte)rects.Count());
			foreach(var rect in rects)
			{
				target.Write((SByte)rect.X);
				target.Write((SByte)rect.Y);
				target.Write((Byte)rect.Width);
				target.Write((Byte)rect.Height);
			}
		}

		/// <summary>
		/// Clears the set, then adds every cell covered by each stored rectangle; cells shared by
		/// overlapping rectangles are added once.
		/// </summary>
		public void DeserializeCompact(BinaryReader source)
		{
			Clear();
			Byte rectsCount = source.ReadByte();
			for (int i=0;i<rectsCount;i++)
			{
				SByte x = source.ReadSByte();
				SByte y = source.ReadSByte();
				Byte width = source.ReadByte();
				Byte height = source.ReadByte();
				for (int X=0;X<width;X++)
				for (int Y=0;Y<height;Y++)
				{
					Cell cell = Cell.GetCell(x+X,y+Y);
					if (!Contains(cell))
						Add(cell);
				}

			}
		}

		/// <summary>
		/// Builds a grid covering Bounds, with data written at each member cell and default(T)
		/// everywhere else.
		/// </summary>
		public Array2D<T> ToArray<T>(T data){
			var bounds = Bounds;
			var a = new Array2D<T>(bounds.Width, bounds.Height, bounds.X, bounds.Y);
			foreach(var cell in _cells)
				a.set(cell.X, cell.Y, data);
			return a;
		}

		public IEnumerator<Cell> GetEnumerator ()
		{
			return _cells.GetEnumerator();
		}

		#region IEnumerable implementation
		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator();
		}
		#endregion

		public IEnumerable<Rectangle2D> GetLargestRectangles()
		{
			return GetLargestRectangles(_cells);
		}

		/// <summary>
		/// Lazily yields rectangles that cover the cells without overlapping. Each rectangle is
		/// grown from the first remaining cell, its cells are removed from a private copy, and its
		/// bounds become the yielded rectangle. Example: cells (0,0), (1,0) and (0,1), starting at
		/// (0,0), give a 2x1 rectangle at (0,0), then a 1x1 at (0,1).
		/// </summary>
		private IEnumerable<Rectangle2D> GetLargestRectangles(HashSet<Cell> cells)
		{
			HashSet<Cell> rest = new HashSet<Cell>(cells);

			while (rest.Any())
			{
				var firstCell = rest.First();
				var rect = GetNextRectangle(firstCell, rest);
				foreach (var c in rect)
				{
					rest.Remove(c);
				}
				
				// Calc Bounds
				int minX=int.MaxValue;
				int maxX=int.MinValue;
				int minY=int.MaxValue;
				int maxY=int.MinValue;
				foreach(Cell c in rect)
				{
					minX=Math.Min(minX,c.X);
					maxX=Math.Max(maxX,c.X);
					minY=Math.Min(minY,c.Y);
					maxY=Math.Max(maxY,c.Y);
				}
				
				yield return new Rectangle2D(minX, minY, maxX-minX+1, maxY-minY+1);
			}
		}

		/// <summary>
		/// Grows a rectangle from startCell one row or column at a time. After each successful step
		/// it retries -X, +X, -Y, +Y in that order, and stops when no side can be extended.
		/// </summary>
		private HashSet<Cell> GetNextRectangle(Cell startCell, HashSet<Cell> cells)
		{
			HashSet<Cell> startRect = new HashSet<Cell>();
			startRect.Add(startCell);

			while (TryEnlargeRectangle(cells,startRect)){};

			return startRect;
		}

		private bool TryEnlargeRectangle(HashSet<Cell> cells, HashSet<Cell> result)
		{
			return TryEnlargeRectangleTo(cells, result, -1,  0)
			    || TryEnlargeRectangleTo(cells, result, +1,  0)
			    || TryEnlargeRectangleTo(cells, result,  0, -1)
			    || TryEnlargeRectangleTo(cells, result,  0, +1);
		}

		/// <summary>
		/// Finds the cells of result whose neighbour in direction (dx, dy) lies outside result. It
		/// adds all those neighbours only if every one of them is in cells. dx and dy must be a
		/// single unit step along one axis and result must be non-empty, otherwise it throws
		/// ArgumentException.
		/// </summary>
		private bool TryEnlargeRectangleTo (HashSet<Cell> cells, HashSet<Cell> result, int dx, int dy)
		{
			// Assert one is zero
			if (!(Math.Abs(dx)==1 ^ Math.Abs(dy)==1) || !result.Any())
				throw new ArgumentException();

			HashSet<Cell> edgeSet = new HashSet<Cell>();
			foreach(Cell c in result)
			{
				if (!result.Contains(Cell.GetCell(c.X+dx,c.Y+dy)))
					edgeSet.Add(c);
			}
			if (edgeSet.All (each => cells.Contains(Cell.GetCell(each.X+dx, each.Y+dy))))
			{
				foreach(Cell c in edgeSet)
				{
					var neighbour = Cell.GetCell(c.X+dx, c.Y+dy);
					result.Add(neighbour);
				}
				
				return true;
			}
			
			return false;
		}

		public static CellSet FromCells(IEnumerable<Cell> cells)
		{
			CellSet result = new CellSet();
			foreach(var c in cells)
				result.Add(c);
			return result;
		}
	}
}
