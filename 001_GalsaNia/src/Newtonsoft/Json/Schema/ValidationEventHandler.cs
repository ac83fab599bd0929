/*
 * Handler signature for schema validation events, carrying the sender and the validation details.
 */
namespace Newtonsoft.Json.Schema {
  public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
