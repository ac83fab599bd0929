/*
 * Handler signature for the PropertyChanging event, carrying the sender and the property details.
 */
namespace Newtonsoft.Json.ObservableSupport {
  public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);
}
