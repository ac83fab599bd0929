/*
 * A tradable item exposes only an integer Id.
 */
namespace GalsaNia.Quatatia.Modules.Trade
{
    public interface ITradable
    {
        int Id { get; set; }
    }
}
