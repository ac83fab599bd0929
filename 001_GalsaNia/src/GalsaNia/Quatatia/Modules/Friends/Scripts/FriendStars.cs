/*
 * Spreads a rating value over the child stars: each star takes one unit, so a value of 2.5 on four
 * stars gives full, full, half-left, empty.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
	public class FriendStars : MonoBehaviour
	{
		public UnityEngine.UI.LayoutGroup StarGroup;

		private FriendStarViewModel[] _stars;

		public void Init()
		{
			// -1 is not above zero, so every star is set to the empty look rather than hidden.
			Refresh(FriendStarViewModel.SHOW_NONE_STAR);
		}
		
		public void Refresh(float value)
		{
			if(_stars == null)
			{
				// Found once, including inactive children, and cached for later calls.
				_stars = GetComponentsInChildren<FriendStarViewModel>(true);
			}
			
			for(int i = 0; i < _stars.Length; i++)
			{
				FriendStarViewModel star = _stars[i];
				
				if(value > 0)
				{
					if(value < 1)
					{
						star.StarValue = FriendStarViewModel.SHOW_HALF_STAR_LEFT;
					}
					else
					{
						star.StarValue = FriendStarViewModel.SHOW_FULL_STAR;
					}
				}
				else
				{
					star.StarValue = FriendStarViewModel.SHOW_EMPTY_STAR;
				}
				
				value -= 1f;
			}
		}
	}
}
