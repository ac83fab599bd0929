/*
 * A tip exposing its name and content strings.
 */
namespace GalsaNia.Quatatia.Modules.Tips {
public interface ITip {
    string GetName();
    string GetContent();
}
}
