/*
 * Supplies a single tutorial sub-id string on request.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public interface ITutorialSubIdProvider
    {
        string GetTutorialSubId();
    }
}
