namespace GalsaNia.Core.Game {
  /// <summary>
  /// Integer rectangle in cell or pixel units. X2 and Y2 are exclusive: a rectangle at x 2 with
  /// width 3 covers x 2 through 4 and has X2 5.
  /// </summary>
  public class Rectangle2D {
    public int X;
    public int Y;
    public int Width;
    public int Height;

    public Rectangle2D(int x, int y, int width, int height) {
      Reset(x, y, width, height);
    }

    public int X2 {
      get { return X + Width; }
    }

    public int Y2 {
      get { return Y + Height; }
    }

    public void Reset(int x, int y, int width, int height) {
      X = x;
      Y = y;
      Width = width;
      Height = height;
    }

    public bool Contains(int x, int y) {
      return x >= X && x < X2 && y >= Y && y < Y2;
    }

    public bool Contains(Cell cell) {
      return Contains(cell.X, cell.Y);
    }

    public bool Contains(Rectangle2D other) {
      return other.X >= X && other.X2 <= X2 && other.Y >= Y && other.Y2 <= Y2;
    }

    public bool Intersects(Rectangle2D other) {
      return other.X < X2 && X < other.X2 && other.Y < Y2 && Y < other.Y2;
    }

    /// <summary>
    /// True when the rectangles overlap or share an edge.
    /// </summary>
    public bool HasContactOrIntersects(Rectangle2D other) {
      return other.X <= X2 && X <= other.X2 && other.Y <= Y2 && Y <= other.Y2;
    }

    /// <summary>
    /// True when the cell lies inside or on the ring of cells around the rectangle.
    /// </summary>
    public bool HasContactOrContains(Cell cell) {
      return cell.X >= X - 1 && cell.X <= X2 && cell.Y >= Y - 1 && cell.Y <= Y2;
    }
  }
}
