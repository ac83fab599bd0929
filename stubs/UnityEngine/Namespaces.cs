// Stand-in for the Unity engine: not the engine. The files name these engine namespaces in using lines but call
// none of their members, so each holds only its one type.
namespace UnityEngine.Assertions {
  public static class Assert {
  }
}

namespace UnityEngine.SceneManagement {
  public static class SceneManager {
  }
}
