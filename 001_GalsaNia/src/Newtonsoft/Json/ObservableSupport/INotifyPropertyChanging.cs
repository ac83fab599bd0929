/*
 * Lets listeners be told before the value of a property changes.
 */
namespace Newtonsoft.Json.ObservableSupport {
  public interface INotifyPropertyChanging
  {
    event PropertyChangingEventHandler PropertyChanging;
  }
}
