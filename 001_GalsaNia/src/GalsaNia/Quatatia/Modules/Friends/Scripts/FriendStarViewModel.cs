using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
	/// <summary>
	/// Shows one star in one of four looks by activating only the image whose code equals
	/// StarValue. SHOW_NONE_STAR matches no image and hides them all.
	/// </summary>
	public class FriendStarViewModel : MonoBehaviour
	{
		public const float SHOW_NONE_STAR = -1f;
		public const float SHOW_EMPTY_STAR = 0f;
		public const float SHOW_FULL_STAR = 1f;
		public const float SHOW_HALF_STAR_LEFT = 2f;
		public const float SHOW_HALF_STAR_RIGHT = 3f;

		public Image FullStar;
		public Image EmptyStar;
		public Image HalfStarLeft;
		public Image HalfStarRight;

		private float _starValue;

		public float StarValue
		{
			get 
			{
				return _starValue;
			}
			set
			{
				_starValue = value;
				
				Refresh();
			}
		}

		private void Refresh()
		{
			// Each image is optional; unassigned ones are skipped.
			if(FullStar) FullStar.gameObject.SetActive(StarValue == SHOW_FULL_STAR);
			if(HalfStarLeft) HalfStarLeft.gameObject.SetActive(StarValue == SHOW_HALF_STAR_LEFT);
			if(HalfStarRight) HalfStarRight.gameObject.SetActive(StarValue == SHOW_HALF_STAR_RIGHT);
			if(EmptyStar) EmptyStar.gameObject.SetActive(StarValue == SHOW_EMPTY_STAR);
		}
	}
}
