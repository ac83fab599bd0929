/*
 * Checks EntityManager. Entities added singly or in batches are announced once per call, indexed
 * by cell, renderer layer and type, reindexed when moved, and announced and detached when removed,
 * while the silent manager publishes nothing. It also checks that modules hear of state and
 * manager changes and that entity types are unique per name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using Xunit;

namespace GalsaNia.Tests.Core {
  public class EntityManagerTests {
    private class EntityType : GameEntityType {
      public EntityType(string name) : base(name) { }
    }

    /// <summary>
    /// Gives an entity its type: GetEntitiesOfType finds the bench through this module's
    /// GameEntityType.
    /// </summary>
    private class TypeModule : ITemplateNameProviderModule {
      public TypeModule(GameEntityType type) { GameEntityType = type; }
      public string TemplateName { get { return GameEntityType.TypeString; } }
      public GameEntityType GameEntityType { get; private set; }
    }

    /// <summary>
    /// Static, so each name is registered once; a second EntityType with the same name throws.
    /// </summary>
    private static readonly GameEntityType Tree = new EntityType("test_tree");
    private static readonly GameEntityType Bench = new EntityType("test_bench");

    /// <summary>
    /// Places a width×1 row with its left cell at (x, y) on the given renderer layer; a null type
    /// adds no type module.
    /// </summary>
    private static GameEntity Entity(int x, int y, int width, string layer, GameEntityType type) {
      var entity = new GameEntity();
      entity.Renderer = new SpriteRenderModule { Layer = layer };
      entity.Spatial = new SpatialModule(entity);
      entity.Spatial.Init(x, y, new CellSet(0, 0, width, 1));
      if (type != null) entity.AddModule(new TypeModule(type));
      return entity;
    }

    [Fact]
    public void AddedEntitiesAreFoundByCellLayerAndTypeAndAnnounced() {
      var bus = new MessageBus();
      var added = new List<EntitiesAddedMessage>();
      var removed = new List<EntitiesRemovedMessage>();
      bus.Subscribe<EntitiesAddedMessage>(added.Add);
      bus.Subscribe<EntitiesRemovedMessage>(removed.Add);
      var manager = new EntityManager(bus);

      // The tree covers (2,3) and (3,3); the ground shares (2,3).
      var tree = Entity(2, 3, 2, EntityManager.LAYER_GAME_OBJECT, Tree);
      var bench = Entity(5, 5, 1, EntityManager.LAYER_GAME_OBJECT, Bench);
      var ground = Entity(2, 3, 1, EntityManager.LAYER_GROUND, null);
      manager.AddEntities(new[] { tree, bench });
      manager.AddEntity(ground);

      // One message for the batch of two and one for the single add.
      Assert.Equal(2, added.Count);
      Assert.Equal(new[] { tree, bench }, added[0].Entities);
      Assert.Same(manager, tree.EntityManager);
      Assert.Equal(new[] { tree }, manager.GetNonGroundEntitiesAt(Cell.GetCell(3, 3)));
      Assert.Same(ground, manager.GetGroundEntity(Cell.GetCell(2, 3)));
      Assert.Equal(new[] { ground }, manager.GetEntitiesOfRendererLayer(EntityManager.LAYER_GROUND));
      Assert.Equal(new[] { bench }, manager.GetEntitiesOfType(Bench));
      // At (2,3) the ground is skipped as ground and the bench lies elsewhere, leaving only the
      // tree.
      Assert.Equal(new[] { tree }, manager.GetNonGroundEntitiesAtOfTypes(Cell.GetCell(2, 3), Tree, Bench));

      // Moving must update the manager's cell index: the row now covers (7,7) and (8,7).
      tree.Spatial.MoveTo(Cell.GetCell(7, 7));
      Assert.Empty(manager.GetNonGroundEntitiesAt(Cell.GetCell(3, 3)));
      Assert.Equal(new[] { tree }, manager.GetNonGroundEntitiesAt(Cell.GetCell(8, 7)));

      manager.RemoveEntity(tree);
      Assert.Single(removed);
      Assert.Equal(new[] { tree }, removed[0].Entities);
      Assert.DoesNotContain(tree, manager.GetEntities());
      Assert.Null(tree.Spatial);
    }

    [Fact]
    public void SilentManagerPublishesNothing() {
      var bus = new MessageBus();
      var count = 0;
      bus.Subscribe<IMessage>(m => count++);
      var manager = new SilentEntityManager(bus);
      var entity = Entity(0, 0, 1, EntityManager.LAYER_AGENT, null);
      manager.AddEntity(entity);
      manager.RemoveEntity(entity);
      // Neither the add nor the remove reaches the IMessage subscriber.
      Assert.Equal(0, count);
    }

    [Fact]
    public void ModulesHearOfStateAndManagerChanges() {
      var entity = new GameEntity();
      var listener = new Listener();
      entity.AddModule(listener);
      entity.CurrentState = GameEntityState.Preview;
      // A new entity's state before its first change is Undefined.
      Assert.Equal(GameEntityState.Undefined, listener.OldState);
      entity.EntityManager = new SilentEntityManager(new MessageBus());
      Assert.NotNull(listener.OldManager);
      Assert.Same(listener, entity.GetModule<IGameEntityStateListener>());
      entity.RemoveModules<Listener>();
      Assert.False(entity.HasModule<Listener>());
      Assert.Null(listener.Owner);
    }

    private class Listener : IGameEntityModule, IGameEntityStateListener, IGameEntityManagerListener {
      public GameEntity Owner { get; set; }
      public GameEntityState OldState = (GameEntityState)(-1);
      public IEntityManager OldManager;
      public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState) { OldState = oldState; }
      public void OnNewEntityManager(IEntityManager oldManager) { OldManager = oldManager; }
    }

    [Fact]
    public void EntityTypesAreUniqueAndCastFromTheirName() {
      // The explicit cast from a name returns the registered instance; an unregistered name throws
      // InvalidCastException.
      Assert.Same(Tree, (GameEntityType)"test_tree");
      Assert.Throws<InvalidOperationException>(() => new EntityType("test_tree"));
      Assert.Throws<InvalidCastException>(() => (GameEntityType)"test_unknown");
    }
  }
}
