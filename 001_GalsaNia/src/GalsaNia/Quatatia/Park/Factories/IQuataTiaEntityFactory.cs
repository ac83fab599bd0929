/*
 * Entity factory contract. It creates GameEntities from a template id, a card id or VOParkObject
 * data, looks up VOParkObjectTemplates by card id, template id or type string, and returns card
 * image names and GameObjectDefinitions by string id.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;


namespace GalsaNia.Quatatia.Park.Factories
{
    public interface IQuataTiaEntityFactory
    {
        GameEntity CreateNewEntityByTemplateId(int templateId);
        GameEntity CreateNewEntityFromCard(int cardId);

        string GetCardImageName(int cardID);

        GameObjectDefinition GetGameObjectDefinition(string id);

        VOParkObjectTemplate GetTemplateByCardID(int cardId);

        VOParkObjectTemplate GetTemplate(int templateId);

        VOParkObjectTemplate GetTemplateByType(string gameObjectType);

        GameEntity CreateEntity(VOParkObject data);
    }
}
