using System.Linq;
using GalsaNia.Core.Resources;
using UnityEngine;

/// <summary>
/// The manifest's "spritesheets" section: each spritesheet (attribute name) lists its sprites
/// (attribute path, a Resources path) in order; the repository keeps them as one array by name.
/// </summary>
public class SpriteArrayRepository : Definitions<string, Sprite[]>, IGraphLoader
{
    public void Load(IGraphSerializer element)
    {
        foreach (var sheet in element.GetChildNodes("spritesheet"))
        {
            var sprites = sheet.GetChildNodes("sprite")
                .Select(each => Resources.Load<Sprite>(each.GetAttribute("path", string.Empty)))
                .ToArray();
            AddDefinition(sheet.GetAttribute("name", string.Empty), sprites);
        }
    }
}
