using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Animals.Scripts
{
    /// <summary>
    /// Card image of one animal, drawn with the picture of its gender. Null shows no image.
    /// </summary>
    public class AnimalImage : CardImage
    {
        private AnimalDataProvider _animalData;

        public AnimalDataProvider AnimalData
        {
            get { return _animalData; }
            set
            {
                _animalData = value;
                Card = _animalData != null ? ServiceLocator.Instance.GetService<ICardManager>().GetCard(_animalData.CardId) : null;
            }
        }

        protected override SetAnimationFrame GetCardImage()
        {
            return CardUtils.GetAnimalImage(_animalData);
        }
    }
}
