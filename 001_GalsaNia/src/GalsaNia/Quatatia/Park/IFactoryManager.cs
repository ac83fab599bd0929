/*
 * Top-level factory access: creates entities from an ICard or VOParkObject, returns a factory by
 * type parameter or by card, and resolves definitions by id and CardType.
 */
namespace GalsaNia.Quatatia.Park
{
    public interface IFactoryManager
    {
        GalsaNia.Core.Game.Entities.GameEntity CreateNewEntityFromCard(GalsaNia.Quatatia.Modules.Cards.ICard card);

        GalsaNia.Core.Game.Entities.GameEntity CreateEntity(GalsaNia.Quatatia.ValueObjects.VOParkObject data);

        T GetFactory<T>();

        Factories.IQuataTiaEntityFactory GetFactoryByCard(GalsaNia.Quatatia.Modules.Cards.ICard card);

        GameObjectDefinition GetGameObjectDefinition(string id, GalsaNia.Quatatia.Modules.Cards.CardType type);
    }
}
