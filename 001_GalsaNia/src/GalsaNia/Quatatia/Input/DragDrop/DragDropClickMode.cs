/*
 * Click-to-place mode. After Start, a cursor icon follows the mouse once it leaves its starting
 * position, and the next cell click publishes a DragDropMessage for that cell, stops the mode and
 * restores the default input mode. Press, release and hover calls are ignored. Confirm, Commit and
 * Cancel only stop the following, hide the cursor and clear the highlight arrows.
 */
using System.Collections;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Input.DragDrop
{
    public class DragDropClickMode : DragDropInputMode
    {
        private Image _cursor;
        private Vector3 _startTouchPos;

        public DragDropClickMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image cursor, DragDropControle controle)
            : base(controle)
        {
            _manager = manager;
            _messageBus = messageBus;
            _draggedObject = draggedObject;
            _cursor = cursor;
        }

        public override void Start()
        {
            _running = true;

            _cursor.gameObject.SetActive(true);
            // The loop ends once _running is false, which every stop path sets.
            _cursor.StartCoroutine(FollowTouch());

            // The cursor is placed at its local origin and stays there until the mouse moves away
            // from this recorded position.
            _startTouchPos = UnityEngine.Input.mousePosition;
            _cursor.transform.localPosition = new Vector3(0, 0, 0);

            HighlightObjects();
        }

        private IEnumerator FollowTouch()
        {
            while (_running)
            {
                yield return null;
                // Compared with the start position, not the last frame, so once the mouse has
                // moved the cursor follows every frame.
                if (_startTouchPos != UnityEngine.Input.mousePosition)
                {
                    MoveCursorToTouch();
                }
            }
        }

        /// <summary>
        /// Maps the mouse to viewport coordinates through the main camera, then rounds the local x
        /// and y to whole units. For example, (960, 540) on a 1920 by 1080 screen becomes (0.5,
        /// 0.5).
        /// </summary>
        private void MoveCursorToTouch()
        {
            Vector3 pos = UnityEngine.Input.mousePosition;
            pos.x = pos.x / Screen.width;
            pos.y = pos.y / Screen.height;
            _cursor.transform.position = Camera.main.ViewportToWorldPoint(pos);
            pos = _cursor.transform.localPosition;
            pos.x = Mathf.Round(pos.x);
            pos.y = Mathf.Round(pos.y);
            _cursor.transform.localPosition = pos;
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
           
        }

        public override void SetDown(bool down, Cell cell)
        {
            
        }

        public override void OnClicked(Cell cell)
        {
            // Publishes before stopping, and restores the default mode only after StopInputMode
            // has run.
            _messageBus.Publish(new DragDropMessage(this, _draggedObject, cell));
            _manager.InputManager.StopInputMode(InputModeStop.OnConfirm);
            _manager.CancelInput();
            _running = false;
            _manager.ResetCursor();
            ClearArrows();
        }
    }
}
