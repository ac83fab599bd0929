/*
 * Lets listeners subscribe to changes in the contents of a collection.
 */
namespace Newtonsoft.Json.ObservableSupport {
  public interface INotifyCollectionChanged
  {
    event NotifyCollectionChangedEventHandler CollectionChanged;
  }
}
