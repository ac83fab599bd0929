/*
 * Drag mode: the cursor icon tracks the pointer on its canvas every frame and the last cell passed
 * to SetCurrentCell is kept. Release, that is SetDown with false, publishes a DragDropMessage with
 * that cell, stops the mode and restores the default input mode. Clicks are ignored. Confirm,
 * Commit and Cancel only stop tracking, hide the cursor and clear the highlight arrows.
 */
using System.Collections;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Input.DragDrop
{
    public class DragDropDragMode : DragDropInputMode
    {
        /// <summary>
        /// Per instance, so each drag starts with no cell. A release with no cell reported this
        /// drag publishes no cell.
        /// </summary>
        private Cell _currentCell;
        private Image _cursor;
        private Canvas _canvas;

        public DragDropDragMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image cursor, DragDropControle controle)
            : base(controle)
        {
            _manager = manager;
            _messageBus = messageBus;
            _draggedObject = draggedObject;
            _cursor = cursor;
            // Captured once, so the cursor image must already sit under a canvas.
            _canvas = _cursor.canvas;
        }

        public override void Start()
        {
            _running = true;

            // Positioned before it is shown, so it first appears under the pointer.
            MoveCursorToTouch();

            _cursor.gameObject.SetActive(true);
            _cursor.StartCoroutine(FollowTouch());

            HighlightObjects();
        }

        private IEnumerator FollowTouch()
        {
            while (_running)
            {
                yield return null;
                MoveCursorToTouch();
            }
        }

        /// <summary>
        /// Converts the mouse position into a local point of the canvas rectangle using the canvas
        /// camera, then back to world space for the icon.
        /// </summary>
        private void MoveCursorToTouch()
        {
            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvas.transform as RectTransform, 
                UnityEngine.Input.mousePosition, _canvas.worldCamera, out pos);
            _cursor.rectTransform.position = _canvas.transform.TransformPoint(pos);
        }

        public override void Confirm()
        {
            _running = false;
            _manager.ResetCursor();
            ClearArrows();
        }

        public override void Commit()
        {
            _running = false;
            _manager.ResetCursor();
            ClearArrows();
        }

        public override void Cancel()
        {
            _running = false;
            _manager.ResetCursor();
            ClearArrows();
        }

        public override void SetCurrentCell(Cell cell)
        {
            _currentCell = cell;
        }

        public override void OnClicked(Cell cell)
        {
        }

        public override void SetDown(bool down, Cell cell)
        {
            // Only a release completes the drag; a press does nothing.
            if (!down)
            {
                // _currentCell is null if no cell was reported during this drag.
                _messageBus.Publish(new DragDropMessage(this, _draggedObject, _currentCell));
                _manager.InputManager.StopInputMode(InputModeStop.OnConfirm);
                _manager.CancelInput();
                _running = false;
                _manager.ResetCursor();
                ClearArrows();
            }
        }
    }
}
