/*
 * Declares a serializable block of extra card data that keeps a reference back to its card.
 */
using System.Runtime.Serialization;
namespace GalsaNia.Quatatia.Modules.Cards
{
    public interface ICardInfo : ISerializable
    {
        ICard Card
        {
            get; set;
        }
    }
}
