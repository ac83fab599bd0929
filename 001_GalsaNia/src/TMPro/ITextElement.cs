/*
 * Text component contract: a shared material, a rebuild for a canvas update stage, and an instance
 * id.
 */
namespace TMPro
{
  public interface ITextElement
  {
    UnityEngine.Material sharedMaterial { get; }

    void Rebuild(UnityEngine.UI.CanvasUpdate update);

    int GetInstanceID();
  }
}
