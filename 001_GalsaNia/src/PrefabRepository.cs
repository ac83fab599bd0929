using GalsaNia.Core.Resources;
using UnityEngine;

/// <summary>
/// Prefabs of visuals kept by game object type, looked up before a visual is loaded from Resources.
/// </summary>
public class PrefabRepository : Definitions<string, GameObject>
{
}
