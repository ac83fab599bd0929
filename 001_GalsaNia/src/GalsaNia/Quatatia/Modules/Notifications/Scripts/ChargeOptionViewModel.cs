/*
 * Row view for one charge: assigning Charge looks up the card for the owning enclosure and shows
 * its image and translated name.
 */
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Core.Service;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
    public class ChargeOptionViewModel : ViewModelBehavior
    {
        public Text NameLabel;
        public CardImage Image;
        public Toggle RadioButton;
        public ProgressBar ChargesLeft;

        ChargeModule _charge;
        ICardManager _cards;

        public ChargeModule Charge
        {
            get { return _charge; }
            set
            {
                _charge = value;
                // Refresh uses _cards, so Charge must be assigned only after registerServices has
                // run.
                Refresh();
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _cards = _serviceLocator.GetService<ICardManager>();
        }

        void Refresh()
        {                        
            // The card id comes from the owner's EnclosureObjectDataProvider module; a null Charge
            // or a missing module throws here.
            var card = _cards.GetCard(_charge.Owner.GetModule<EnclosureObjectDataProvider>().CardId);
            Image.Card = card;
            NameLabel.text = card.Translation;            
        }
    }
}
