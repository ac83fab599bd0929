/*
 * Handler signature for the event raised when a new item is being added.
 */
namespace Newtonsoft.Json.ObservableSupport {
  public delegate void AddingNewEventHandler(object sender, AddingNewEventArgs e);
}
