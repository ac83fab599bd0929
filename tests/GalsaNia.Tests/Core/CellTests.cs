/*
 * Checks the grid geometry types: CellSet bounds, shifting, contact tests, rims and a compact
 * binary round trip; Array2D read by world coordinates; TileChunk rim and inner cells.
 */
using System.IO;
using System.Linq;
using GalsaNia.Core.Game;
using Xunit;

namespace GalsaNia.Tests.Core {
  public class CellTests {
    [Fact]
    public void CellSetOperations() {
      // Arguments are x, y, width, height: 3×2 cells over x 2..4 and y 3..4, so (4,4) is inside
      // and (5,4) is not.
      var set = new CellSet(2, 3, 3, 2);
      Assert.Equal(6, set.Count);
      Assert.Equal(new[] { 2, 3, 3, 2 }, new[] { set.Bounds.X, set.Bounds.Y, set.Bounds.Width, set.Bounds.Height });
      Assert.True(set.Contains(Cell.GetCell(4, 4)));
      Assert.False(set.Contains(Cell.GetCell(5, 4)));

      var moved = set.Translated(10, 0);
      Assert.True(moved.Contains(Cell.GetCell(14, 4)));
      Assert.False(set.Intersects(moved));
      // (5,3) sits right beside column x=4 and counts as contact; (6,3) leaves a one-cell gap.
      Assert.True(set.HasContactOrIntersects(new CellSet(5, 3, 1, 1)));
      Assert.False(set.HasContactOrIntersects(new CellSet(6, 3, 1, 1)));

      // Side neighbours only: 3 above, 3 below, 2 left, 2 right.
      Assert.Equal(10, set.GetBorderingCells().Count);
      var big = new CellSet(0, 0, 3, 3);
      Assert.Equal(8, big.GetInnerRimCells().Count);
      Assert.Same(Cell.GetCell(1, 1), big.GetClosest(1.2f, 0.9f));

      var flipped = new CellSet(0, 0, 3, 1).Flipped();
      Assert.True(flipped.Contains(Cell.GetCell(0, 2)));

      var stream = new MemoryStream();
      var lShape = new CellSet(0, 0, 3, 1);
      lShape.Add(0, 1, 1, 2);
      lShape.SerializeCompact(new BinaryWriter(stream));
      stream.Position = 0;
      var read = new CellSet();
      read.DeserializeCompact(new BinaryReader(stream));
      // Both sets are sorted before comparing, since the read set need not enumerate in the same
      // order; x*100+y is unique for these small coordinates.
      Assert.Equal(lShape.OrderBy(c => c.X * 100 + c.Y), read.OrderBy(c => c.X * 100 + c.Y));
    }

    [Fact]
    public void Array2DIsAddressedByWorldCoordinates() {
      var array = new CellSet(3, 4, 2, 2).ToArray(7);
      Assert.Equal(3, array.left);
      Assert.Equal(5, array.bottom);
      Assert.Equal(7, array.get(4, 5));
      Assert.Equal(-1, array.get(9, 9, -1));
      array.replace(7, 8);
      // (3,4) lay in the array and keeps its 8, while (2,4) lay outside it and reads 0.
      var clip = array.clipped(2, 4, 2, 1);
      Assert.Equal(8, clip.get(3, 4));
      Assert.Equal(0, clip.get(2, 4));
    }

    [Fact]
    public void TileChunkSplitsRimAndInner() {
      var chunk = TileChunk.buildFromSet(new CellSet(0, 0, 4, 3));
      Assert.Equal(10, chunk.getRimCells().Count);
      Assert.Equal(new[] { Cell.GetCell(1, 1), Cell.GetCell(2, 1) }, chunk.getInnerCells().OrderBy(c => c.X));
      Assert.Equal(14, chunk.getSpotCells(false).Count);
      Assert.Equal(18, chunk.getSpotCells(true).Count);
    }
  }
}
