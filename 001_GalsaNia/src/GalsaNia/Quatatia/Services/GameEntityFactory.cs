/*
 * Builds a bare entity from a template name: a sprite renderer that uses the name as its sprite on
 * the "GameObject" layer, plus a spatial module bound to the entity.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;

namespace GalsaNia.Quatatia.Services
{
    public class GameEntityFactory : IGameEntityFactory
    {
        public GameEntity CreateEntity(string templatename)
        {
            GameEntity entity = new GameEntity();

            entity.Renderer = new SpriteRenderModule();
            entity.Renderer.SpriteName = templatename;
            entity.Renderer.Layer = "GameObject";

            entity.Spatial = new SpatialModule(entity);
            return entity;

        }
    }
}
