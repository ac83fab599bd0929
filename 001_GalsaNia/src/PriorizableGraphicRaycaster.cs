/*
 * A UI graphic raycaster whose sort and render order priorities both come from the ClickPriority
 * enum value cast to int.
 */
using UnityEngine;
using UnityEngine.UI;
using UEcollections = UnityEngine.EventSystems;
using GalsaNia;

public class PriorizableGraphicRaycaster : UnityEngine.UI.GraphicRaycaster
{
	public SpriteRaycasterTarget.Priority ClickPriority;

	public override int sortOrderPriority {
		get { 
			return(int)ClickPriority; 
		}
	}

	public override int renderOrderPriority {
		get { 
			return(int)ClickPriority; 
		}
	}

}
