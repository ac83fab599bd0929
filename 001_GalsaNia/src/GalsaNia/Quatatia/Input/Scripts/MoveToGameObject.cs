using UnityEngine;

namespace GalsaNia.Quatatia.Input.Scripts
{
	/// <summary>
	/// Keeps a UI element over a point of the world: each frame the world position is mapped
	/// through the main camera's viewport onto the root canvas.
	/// </summary>
	public abstract class MoveToGameObject : MonoBehaviour
	{
		public RectTransform RootCanvasRect { get; set; }

		protected abstract Vector3 GetWorldPosition();

		private void LateUpdate()
		{
			if (RootCanvasRect == null || Camera.main == null)
			{
				return;
			}
			var pos = Camera.main.WorldToViewportPoint(GetWorldPosition());
			pos.x *= RootCanvasRect.rect.width;
			pos.y *= RootCanvasRect.rect.height;
			pos.z = 0;
			GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x, pos.y);
		}
	}
}
