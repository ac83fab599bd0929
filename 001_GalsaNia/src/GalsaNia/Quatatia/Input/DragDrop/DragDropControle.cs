/*
 * Decides which entities a dragged object may be dropped on and shows highlight arrows over them.
 * ShouldScrollAtBorder, true by default, is passed on through the input modes.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Quatatia.Input.DragDrop
{
    public class DragDropControle
    {
        private object _draggedObject;

        public DragDropControle(object draggedObject)
        {
            _draggedObject = draggedObject;
            ShouldScrollAtBorder = true;
        }

        public bool ShouldScrollAtBorder { get; set; }

        protected IEntityManager EntityManager
        {
            // Looked up again on every access from the current instance.
            get { return ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager; }
        }

        /// <summary>
        /// Collects every IDragTargetEntityModule on entities of the "GameObject" renderer layer
        /// and keeps the owners whose MayDrop accepts the object. It publishes that list even when
        /// it is empty. A subclass may override this to choose targets another way.
        /// </summary>
        public virtual void HighlightObjects()
        {
            var targets =
                      EntityManager.GetEntitiesOfRendererLayer("GameObject").SelectMany(each => each.GetModules<IDragTargetEntityModule>());
            var possibleTargets = new List<GameEntity>();
            foreach (IDragTargetEntityModule target in targets)
            {
                if (target.MayDrop(_draggedObject))
                {
                    possibleTargets.Add(target.Owner);
                }
            }

            ServiceLocator.Instance.GetService<Core.Messages.IMessageBus>().Publish(new ShowEntityHighlightArrowsMessage(this, possibleTargets));
        }
    }
}
