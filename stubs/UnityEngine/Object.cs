// Stand-in for the Unity engine: not the engine, only what the game's files call.
namespace UnityEngine {
  public class Object {
  }
}
