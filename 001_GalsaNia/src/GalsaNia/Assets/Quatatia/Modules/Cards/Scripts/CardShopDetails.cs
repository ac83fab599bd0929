/*
 * Fills the shop's detail panel for one card: setting Card runs Refresh, which looks up the card's
 * park object template. It then shows product data for animals and plants, or the popularity of
 * decorations. The description and a not-removable note come through localization, and SetState
 * switches the sub-panels for the card type. The card manager is obtained in registerServices, so
 * a null card, or a card set before that call, hides the panel.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Plants;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;
using UnityEngine.UI;
namespace GalsaNia.Assets.Quatatia.Modules.Cards.Scripts
{
    public class CardShopDetails : ViewModelBehavior
    {

        public Image ProductImage;
        public Text GrowthTime;
        public Text Harvests;
        public GameObject HarvestsGameObject;
        public GameObject ProductDetails;
        public GameObject CardDescription;
        public Text Description;
        public Text RemoveText;
        public Text Popularity;
		public GameObject InfoIcon;

        private ILocalization _loca;
        private float _growthTime;
        private string _harvests;
        private int _productId;
        private ICard _card;
        private VOParkObjectTemplate _parkObjectTemplate;
        private ICardManager _cardManager;
        public ICard Card
        {
            set
            {
                _card = value;
                Refresh();
            }
            get { return _card; }
        }

        protected override void registerServices()
		{
            base.registerServices();
            _cardManager = _serviceLocator.GetService<ICardManager>();
		}


        private void Refresh() {

            if (_cardManager == null || Card == null)
            { 
              this.gameObject.SetActive(false);  
              return;
            }
            
            _parkObjectTemplate = _cardManager.GetCardTemplate( _card );
            if (_loca == null)
            {
                _loca = ServiceLocator.Instance.GetService<ILocalization>();
            }
            // Animals and plants read growth and harvest data from the card info; the product
            // image is only looked up for a positive product id.
            if (_card.type == CardType.Animal || _card.type == CardType.Plant)
            {
                RetrieveProductInfo();

                GrowthTime.text = DateUtils.timeSpanString(_growthTime, false);
                Harvests.text = _harvests;
                if (_productId > 0)
                {
                    ProductImage.sprite = ProductUtils.GetProductImageSprite(_productId);

                }

            }
            else if (Popularity != null && _card.type == CardType.Decoration && _parkObjectTemplate != null)
            {
                // The template's popularity is inserted into the localized text under the
                // placeholder name popularity.
                Popularity.text = _loca.GetString("tt_game_building_popularity_text", new string[] { "popularity", ((VODecorationTemplate)_parkObjectTemplate).popularity + string.Empty });
            }
            else if (Popularity != null && _card.type == CardType.Bulldozer)
            {
            }

            SetDescription(IsRemoveActive());
            SetState(Card.type);
        }

        /// <summary>
        /// True means the card_not_removable note is shown: for a building whose template is marked
        /// indestructible, or for any Enclosure_Object.
        /// </summary>
        private bool IsRemoveActive()
        {
            
            if( Card.type == CardType.Building && _parkObjectTemplate != null )
            {
                return ((VOBuildingTemplate)_parkObjectTemplate).indestructible;
            }
            else if( Card.type == CardType.Enclosure_Object )
            {
                return true;
            }
            else
            {
                return false;
            }
        }



        private void SetDescription(bool removeActive)
        {
            // The description key is the card name plus _description.
            _loca.GetStringLazyInit<Text>(Description, label => label.text, Card.name + "_description");
            _loca.GetStringLazyInit<Text>(RemoveText, label => label.text, "card_not_removable");
            RemoveText.gameObject.SetActive(removeActive);
        }

        public void ToggleCardDescription()
        {
            CardDescription.gameObject.SetActive(!CardDescription.gameObject.activeSelf);
        }

        /// <summary>
        /// Runs after RetrieveProductInfo, so the harvest row and product image are hidden when the
        /// current card has product id 0. Types not listed leave the panels as they were.
        /// </summary>
        private void SetState(CardType type)
        {
           
            switch (type)
            {
                case CardType.Enclosure:
                case CardType.Enclosure_Object:
                case CardType.Building:
                case CardType.Decoration:
                case CardType.Ground:
                case CardType.Bulldozer:
                    ProductDetails.gameObject.SetActive(false);
                    CardDescription.gameObject.SetActive(false);
					InfoIcon.gameObject.SetActive(true);
					Popularity.gameObject.SetActive(_card.type == CardType.Decoration);
                    break;
                case CardType.Animal:
                case CardType.Plant:
                    ProductDetails.gameObject.SetActive(true);
                    CardDescription.gameObject.SetActive(false);
                    InfoIcon.gameObject.SetActive(false);
					HarvestsGameObject.gameObject.SetActive(_productId > 0);
					ProductImage.gameObject.SetActive(_productId > 0);
                    break;

            }
        }



        /// <summary>
        /// Animal card info is tried first, with plant info as the fallback. Growth is GrowDuration
        /// times 60, e.g. 5 gives 300 for timeSpanString. Harvests show quantity, then maximum
        /// runs, e.g. 3 and 4 give "3 (4x)".
        /// </summary>
        private void RetrieveProductInfo()
        {
            _productId = 0;
            AnimalCardInfo info = Card.GetCardInfo<AnimalCardInfo>();
            if (info != null)
            {
                _growthTime = info.GrowDuration * 60;
                _harvests = info.ProductQuantity + " (" + info.ProductionsMax + "x)";
                _productId = info.ProductId;
            }
            else
            {
                PlantCardInfo plantInfo = Card.GetCardInfo<PlantCardInfo>();
                _growthTime = plantInfo.GrowDuration * 60;
                _harvests = plantInfo.ProductQuantity + " (" + plantInfo.ProductionsMax + "x)";
                _productId = plantInfo.ProductId;
            }
        }
    }
}
