/*
 * Input mode for placing a new NPC from a card. The base MoveEntityInputMode gets an entity the
 * factory manager builds from that card. The NPC is held still while it is positioned. After
 * start, PostStart queues an "addNpc" action with this mode as the placement. On server commit the
 * default input mode returns and the NPC may move again. A coroutine then drops it on a random
 * path cell, publishes a smooth focus on that cell and, a few frames later, a spawn effect. A
 * server cancel removes the entity.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.NPCs
{
    public class NPCPlacementInputMode : MoveEntityInputMode
    {
        readonly IInstanceManager _instanceManager;

        public NPCPlacementInputMode(ICard card, IFactoryManager factoryManager, bool drag, IInstanceManager instanceManager)
            : base(factoryManager.CreateNewEntityFromCard(card), drag)
        {
            _card = card;
            _instanceManager = instanceManager;
        }

        /// <summary>
        /// An NPC always occupies exactly its own single cell.
        /// </summary>
        public override IEnumerable<Cell> OccupiedCells
        {
            get { return new Cell[] { _entity.Spatial.Cell }; }
        }

        public override void Start()
        {
            base.Start();
            HideGrid();
            // Stops the agent from walking the NPC during placement. ServerCommit sets it back to
            // true.
            Entity.GetModule<AgentModule>().MayMove = false;

        }

        protected override void PostStart()
        {
            _entity.GetModule<NPCDataProvider>().CommitEntityCreation(this);
        }

        /// <summary>
        /// Resets the start flag and clears invalid-cell markers without calling the base cancel.
        /// </summary>
        protected override void CancelInternal()
        {
            _started = false;
            ClearInValidCells();
        }

        public override void ServerCanceled()
        {
            base.ServerCanceled();
            // The entity exists only for this placement, so it is removed when the server cancels
            // the creation.
            Entity.EntityManager.RemoveEntity(Entity);

        }

        protected override void CommitInternal()
        {
        }

        protected override void ServerCommit()
        {
            base.ServerCommit();
            // Returns to the default input mode before the NPC is released and repositioned.
            ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(ServiceLocator.Instance.GetService<IInputManager>().DefaultInputMode);
            if (Entity != null)
            {
                Entity.GetModule<AgentModule>().MayMove = true;
            }
            // The repositioning runs as a coroutine on Bootstrap so it can wait across frames.
            Bootstrap.Instance.StartCoroutine(SetToRandomPosition());
        }

        protected override void RenewInvalidCells()
        {

        }

        public override void OnEntitySelected(GameEntity entity)
        {

        }

        /// <summary>
        /// Clamps the target so the entity's bounds stay inside the park rectangle. First the far
        /// edge is pulled in, then the near edge is raised. Example with a reference offset of 0,
        /// cell_x 10 and width 20 (so maxX is 30), and bounds width 1: a target X of 35 becomes 29,
        /// and a target X of 5 becomes 10.
        /// </summary>
        protected override void MoveTo(Cell moveTarget)
        {
            int minX = _parkManager.ParkData.cell_x;
            int minY = _parkManager.ParkData.cell_y;
            int maxX = _parkManager.ParkData.cell_width + minX;
            int maxY = _parkManager.ParkData.cell_height + minY;
            
            Cell referenceCell = Cell.GetCell(0, 0);

            int x = moveTarget.X + Entity.Spatial.OccupiedCells.Bounds.Width + referenceCell.X <= maxX ? moveTarget.X : maxX - Entity.Spatial.OccupiedCells.Bounds.Width - referenceCell.X;
            int y = moveTarget.Y + Entity.Spatial.OccupiedCells.Bounds.Height + referenceCell.Y <= maxY ? moveTarget.Y : maxY - Entity.Spatial.OccupiedCells.Bounds.Height - referenceCell.Y;

            x = x+referenceCell.X >= minX ? x : minX-referenceCell.X;
            y = y+referenceCell.Y >= minY ? y : minY-referenceCell.Y;

            moveTarget = Cell.GetCell(x, y);

            _entity.Spatial.MoveTo(moveTarget);
        }

        /// <summary>
        /// Whatever cell the player chose, the NPC ends up on a random path cell in path group
        /// -100.
        /// </summary>
        IEnumerator SetToRandomPosition()
        {
            ServiceLocator.Instance.GetService<IFactoryManager>()
                    .GetFactory<NPCFactory>().MoveCharacterToRandomPathCell(_entity, -100);
            _bus.Publish(new SmoothFocusMessage(_entity.Spatial.Cell, this));
            // Waits four end-of-frame steps before the spawn effect is published at the NPC's new
            // cell.
            for (int i = 0; i < 4; i++)
            {
                yield return new WaitForEndOfFrame();
            }
            _bus.Publish(new ShowEffectMessage(this, EffectType.NPCSpawn) { GameCell = _entity.Spatial.Cell});
        }
    }
}
