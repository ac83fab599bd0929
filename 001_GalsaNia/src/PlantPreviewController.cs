using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a plant card as a small field: every image takes the sprite of the card's animation set.
/// </summary>
public class PlantPreviewController : MonoBehaviour
{
    public Image[] Plants = new Image[0];

    public void SetPlantPreview(ICard card)
    {
        var animation = ServiceLocator.Instance.GetService<AnimationRepository>().GetSetInstance(card.name);
        var sprite = animation != null ? animation.Sprite : null;
        foreach (var plant in Plants)
        {
            plant.sprite = sprite;
        }
    }
}
