using System.Collections;

namespace GalsaNia.Core.Util {
  /// <summary>
  /// Runs coroutines for code that is not itself on a game object; the engine steps them.
  /// </summary>
  public interface ICoroutineStarter {
    void StartCoroutine(IEnumerator routine);
  }
}
