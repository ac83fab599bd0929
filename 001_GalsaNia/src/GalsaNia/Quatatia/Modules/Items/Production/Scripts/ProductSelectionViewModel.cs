/*
 * Shows one selectable tile for a product conversion, with the result product's image and how many
 * more units can be made. Refresh shows only the Empty marker when there is no conversion.
 * Otherwise it asks the production manager for the maximum possible amount, and UpdateAmount
 * subtracts Quantity and switches the backgrounds. _canProduce is set by SetData and recomputed by
 * UpdateAmount; it gates OnSelected and DragSource, so a tile at zero can be neither picked nor
 * dragged.
 */
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Production.Scripts
{
    public class ProductSelectionViewModel : ViewModelBehavior, IDragObjectDataProvider
    {
        //references to ui elemnts
        public ProductImage Image;
        public Text Amount;
        public Image DisabledBackground;
        public Image StandardBackground;

        public Image Empty;
        public ParticleSystem Pulse;

        /// <summary>
        /// Upper bound from the production manager, fetched again on each Refresh.
        /// </summary>
        private int _maxAmount = 0;
        /// <summary>
        /// Units already taken from the maximum; DeInit resets it to 0, and UpdateAmount and
        /// AmountAvailable read it.
        /// </summary>
        public int Quantity = 0;

        private IProductConversion _productConversion;
        private bool _canProduce;
        private IProductionManager _productionManager;

        public IProductConversion ProductConversion
        {
            get
            {
                return _productConversion;
            }
        }

        public void SetData(IProductConversion conversion)
        {
            _productConversion = conversion;
            // Provisional value; UpdateAmount replaces it, but only when Amount is assigned.
            _canProduce = conversion != null;
            Refresh();
        }

        protected override void registerServices()
        {
            base.registerServices();
            _productionManager = _serviceLocator.GetService<IProductionManager>();
        }

        private void Update()
        {
            // Turns the pulse effect off once its particle system has finished playing.
            if (!Pulse.IsAlive())
            {
                if (Pulse.gameObject.activeSelf)
                {
                    Pulse.gameObject.SetActive(false);
                }
            }
        }
        
        private void Refresh()
        {
            if (_productConversion == null)
            {
                Empty.gameObject.SetActive(true);
                if (Image != null)
                {
                    Image.gameObject.SetActive(false);
                }
                if (Amount != null)
                {
                    Amount.gameObject.SetActive(false);
                }
                if (DisabledBackground != null)
                {
                    DisabledBackground.gameObject.SetActive(false);
                }
                if (StandardBackground != null)
                {
                    StandardBackground.gameObject.SetActive(false);
                }
                return;
            }

            Empty.gameObject.SetActive(false);
            if (Image != null)
            {
                Image.gameObject.SetActive(true);
            }
            if (Amount != null)
            {
                Amount.gameObject.SetActive(true);
            }
            if (StandardBackground != null)
            {
                StandardBackground.gameObject.SetActive(true);
            }

            if (Image != null)
            {
                Image.Product = _productConversion.ProductResult.Product;
            }

            // Must be read before UpdateAmount, which derives the shown count from it.
            _maxAmount = _productionManager.GetMaxPossibleAmount(_productConversion);

            if (Amount != null)
            {
                UpdateAmount();
            }
        }

        protected override void DeInit()
        {
            base.DeInit();
            Quantity = 0;
        }

        public void UpdateAmount()
        {
            // Example: a maximum of 5 with Quantity 2 shows "3x". Quantity 5 or more gives 0 or
            // less, which shows "0x" with the disabled background.
            var countToProduct = _maxAmount - Quantity;
            _canProduce = countToProduct > 0;
            Amount.text = !_canProduce ? "0x" : countToProduct + "x";
            DisabledBackground.gameObject.SetActive(!_canProduce);
            StandardBackground.gameObject.SetActive(_canProduce);
        }

        public void OnSelected()
        {
            if (_canProduce)
            {
                // Passes the conversion to every OnProductSelected method on this object and its
                // ancestors.
                gameObject.SendMessageUpwards("OnProductSelected", _productConversion);
            }
        }

        public bool AmountAvailable()
        {
            // Same test as UpdateAmount, but it changes neither _canProduce nor the UI.
            return _maxAmount - Quantity > 0;
        }

        public Sprite Sprite
        {
            get
            {
                // Needs Image to be assigned.
                return Image.Image.sprite;
            }
        }

        public object DragSource
        {
            get
            {
                // Null means there is nothing to drag while the tile cannot produce.
                return (_canProduce) ? _productConversion : null;
            }
        }

        public Transform DragObjectPosition
        {
            get
            {
                return gameObject.transform;
            }
        }

        public DragDropControle DragControle
        {
            get
            {
                // Built anew on each access, with scrolling at the list border turned off.
                return new DragDropControle(this)
                {
                    ShouldScrollAtBorder = false
                };
            }
        }
    }
}
