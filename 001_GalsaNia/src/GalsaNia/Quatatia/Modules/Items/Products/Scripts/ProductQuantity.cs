/*
 * UI element that shows one required product quantity as a count label, an image and a valid or
 * invalid background, and that opens a screen for getting that product when clicked. Assigning
 * ProductCount redraws it. Start resolves the card, production, entity and factory services from
 * the service locator, so the click handler depends on Start having run. The click handler first
 * tries the shop card for the product. Next it tries a placed building that performs the product's
 * conversion, and last the shop card of a production template whose first upgrade is that
 * building.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.ValueObjects;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Products.Scripts
{
    public class ProductQuantity : MonoBehaviour
    {
        private ProductUserCount _productCount;

        public ProductUserCount ProductCount
        {
            get { return _productCount; }
            // The setter redraws immediately, so set ShowUserCount and HighlightValidCount before
            // assigning.
            set { _productCount = value; Refresh(); }
        }

        public Text Count;

        public ProductImage Image;

        public Image ValidBackground;
        public Image InvalidBackground;

        public bool HighlightValidCount = true;
        public bool ShowUserCount = true;

        private IMessageBus _messageBus;
        private ICardManager _cardManager;
        private IProductionManager _productionManager;
        private IEntityManager _entityManager;
        private IFactoryManager _factoryManager;

        void Start()
        {
            _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
            _cardManager = ServiceLocator.Instance.GetService<ICardManager>();
            _productionManager = ServiceLocator.Instance.GetService<IProductionManager>();
            // The entity manager comes from the Own park instance, so building lookups cover only
            // that instance.
            _entityManager = ServiceLocator.Instance.GetService<Quatatia.Park.IInstanceManager>().Own.EntityManager;
            _factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
        }

        protected virtual void Refresh()
        {
            // A null ProductCount hides the object and leaves labels and backgrounds untouched.
            if (ProductCount == null)
            {
                gameObject.SetActive(false);
                return;
            }
            else
            {
                gameObject.SetActive(true);
            }

            if (Count != null)
            {
                // Example: UserCount 3 and Count 5 give "3/5" with ShowUserCount, otherwise "5x".
                Count.text = ShowUserCount ? ProductCount.UserCount + "/" + ProductCount.Count : ProductCount.Count + "x";
            }

            if (Image != null)
            {
                Image.Product = ProductCount.Product;
            }

            // The two backgrounds are mutually exclusive: with UserCount 5 and Count 5 only the
            // valid one shows, and with UserCount 4 only the invalid one. Turning highlighting off
            // hides both.
            if (HighlightValidCount)
            {
                if (ValidBackground != null)
                {
                    ValidBackground.gameObject.SetActive(ProductCount.UserCount >= ProductCount.Count);
                }

                if (InvalidBackground != null)
                {
                    InvalidBackground.gameObject.SetActive(ProductCount.UserCount < ProductCount.Count);
                }
            }
            else
            {
                if (ValidBackground != null)
                {
                    ValidBackground.gameObject.SetActive(false);
                }

                if (InvalidBackground != null)
                {
                    InvalidBackground.gameObject.SetActive(false);
                }
            }
        }

        public void OnSourceProductClicked()
        {
            if (_productCount == null)
            {
                return;
            }

            // A card that sells the product directly wins, and the shop opens filtered to its type
            // and category with that card preselected.
            ICard card = _cardManager.GetCardByProductTemplate(_productCount.Product);
            if (card != null)
            {
                ShopWindowAction action = new ShopWindowAction
                {
                    Filter = new CardFilter(card.type, card.category),
                    CardId = card.Id,
                };
                _messageBus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action));

            }
            else
            {
                // Otherwise the product must come from a conversion; a product with none opens
                // nothing.
                IProductConversion productConversion = _productionManager.GetConversion(_productCount.Product);
                if (productConversion == null)
                {
                    return;
                }

                // Scans the BuildingDataProvider modules of every building entity and opens the
                // production window of the first one whose building id matches the conversion.
                foreach (var building in _entityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS).SelectMany(each => each.GetModules<BuildingDataProvider>()))
                {
                    if (building._building.building_id == productConversion.BuildingId)
                    {
                        _messageBus.Publish(new Navigate(this, typeof(Production.Scripts.ProductionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ProductionWindowAction(building, Windows.BaseWindow.WindowState.Production)));
                        // Returning here keeps the shop fallback below from also opening.
                        return;
                    }
                }

                // Matches the first production template whose first upgrade builds the
                // conversion's building; FirstOrDefault can return null, in which case nothing
                // opens, and PossibleUpgrades must hold at least one entry.
                VOBuildingTemplate template = _factoryManager.GetFactory<BuildingFactory>().Templates.GetTemplates().FirstOrDefault(each => each.building_type == "production" && each.PossibleUpgrades[0].Building_id == productConversion.BuildingId);
                if (template == null)
                {
                    return;
                }
                // The matching template's card opens in the shop the same way; a missing card
                // opens nothing.
                card = _cardManager.GetCard(template.card_id);
                if (card != null)
                {
                    ShopWindowAction action = new ShopWindowAction
                    {
                        Filter = new CardFilter(card.type, card.category),
                        CardId = card.Id,
                    };
                    _messageBus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action));
                }
            }
        }
    }
}
