/*
 * Names the kind of collection change; Reset means the contents changed as a whole.
 */
namespace Newtonsoft.Json.ObservableSupport {
  public enum NotifyCollectionChangedAction
  {
    Add,
    Remove,
    Replace,
    Move,
    Reset
  }
}
