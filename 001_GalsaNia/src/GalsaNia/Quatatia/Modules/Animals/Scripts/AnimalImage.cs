using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Animals.Scripts
{
    /// <summary>
    /// Shows an animal's card image (the male or female one, by the animal's gender). A frame that
    /// is still loading fills the image when it arrives, unless another animal was set meanwhile.
    /// </summary>
    public class AnimalImage : MonoBehaviour
    {
        public Image Image;

        private AnimalDataProvider _animalData;

        public AnimalDataProvider AnimalData
        {
            get { return _animalData; }
            set
            {
                _animalData = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            Image.sprite = null;
            if (_animalData == null)
            {
                return;
            }
            var shown = _animalData;
            SetAnimationFrame frame = CardUtils.GetAnimalImage(shown);
            if (frame != null)
            {
                frame.AddInitializationTarget(sprite =>
                {
                    if (_animalData == shown)
                    {
                        Image.sprite = sprite;
                    }
                });
            }
        }
    }
}
