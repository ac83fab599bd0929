using GalsaNia.Core.Game;

/// <summary>
/// A visual that takes part in the isometric draw order: its cell bounds, its bias among parts
/// that hold one another, its place in the last sort (-1 when unsorted) and its render order.
/// </summary>
public interface IVisualPart
{
  Rectangle2D Bounds { get; }

  int ZBias { get; }

  int SortValue { get; set; }

  bool Dirty { get; set; }

  void SetGlobalRenderOrder(int order);
}
