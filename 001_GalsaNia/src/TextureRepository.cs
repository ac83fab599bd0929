using GalsaNia.Core.Resources;
using UnityEngine;

/// <summary>
/// Loaded textures kept by resource name.
/// </summary>
public class TextureRepository : Definitions<string, Texture2D>
{
}
