// Stand-in for the TextMesh Pro plug-in's font asset: not the plug-in. The other TMPro types are the project's own.
namespace TMPro {
  /// <summary>A font for TextMesh Pro text: an asset that draws nothing.</summary>
  public class TMP_FontAsset : UnityEngine.Object {
  }
}
