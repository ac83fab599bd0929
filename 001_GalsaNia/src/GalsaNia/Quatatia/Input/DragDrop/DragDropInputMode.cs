/*
 * Base class for the drag and click input modes. It holds the dragged object, the manager, the
 * message bus and the DragDropControle. Highlighting goes to the control, and ClearArrows
 * publishes a ShowEntityHighlightArrowsMessage without targets. Entity selection and hold are
 * ignored, and every cell counts as a hot zone.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Input.DragDrop
{
    public abstract class DragDropInputMode : IInputMode
    {
        /// <summary>
        /// Static, like _messageBus and _running, so all mode instances share one value and the
        /// latest constructor or stop call sets it for all of them.
        /// </summary>
        protected static object _draggedObject;
        protected DragDropManager _manager;
        protected static IMessageBus _messageBus;
        protected static bool _running;

        protected DragDropControle _controle;

        public DragDropInputMode(DragDropControle controle)
        {
            _controle = controle;
        }

        public object DraggedObject
        {
            get { return _draggedObject; }
        }

        protected void HighlightObjects()
        {
            _controle.HighlightObjects();
        }

        protected void ClearArrows()
        {
            // The same message type as the control's highlighting, published without a target
            // list.
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowEntityHighlightArrowsMessage(this));
        }

        public virtual void OnEntitySelected(GameEntity entity)
        {
        }

        public bool IsHotZone(Cell cell)
        {
            return true;
        }

        public bool ShouldScrollAtBorder
        {
            get { return _controle.ShouldScrollAtBorder; }
        }

        public void OnEntityHeldDown(GameEntity entity)
        {
        }

        #region IInputMode implementation

        public abstract void Start();

        public abstract void Confirm();

        public abstract void Commit();

        public abstract void Cancel();

        public abstract void SetCurrentCell(Cell cell);

        public abstract void SetDown(bool down, Cell cell);
        
        public abstract void OnClicked(Cell cell);

        #endregion
    }
}
