/*
 * Chooses the id given to a generated schema that has none: no id, the type name, or the
 * assembly-qualified name.
 */
namespace Newtonsoft.Json.Schema
{
  public enum UndefinedSchemaIdHandling
  {
    None,
    UseTypeName,
    UseAssemblyQualifiedName
  }
}
