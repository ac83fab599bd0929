using UnityEngine;

/// <summary>
/// Gives an enclosure its fence pieces (new instances) by direction and level, and its breeding sign.
/// </summary>
public interface IEnclosureVisualSource
{
  GameObject GetEdge(int dx, int dy, int level);

  GameObject GetOuterCorner(int dx, int dy, int level);

  GameObject GetInnerCorner(int dx, int dy, int level);

  GameObject GetBreedingSign();
}
