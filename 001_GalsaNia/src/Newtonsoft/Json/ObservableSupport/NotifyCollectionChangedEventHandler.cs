/*
 * Handler signature for the CollectionChanged event, carrying the sender and details of the
 * change.
 */
namespace Newtonsoft.Json.ObservableSupport {
  public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}
