/*
 * A popup that lists several buy alternatives. Init builds a list provider once, and ProcessData
 * sets the title and pushes the alternatives into that provider. The provider then calls
 * UpdateAlternative to bind each item to its view model.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public class MultipleBuyAlternativesNotification : AbstractNotification<MultipleBuyAlternativesNotificationData>
    {
        public Text TitleLabel;
        public ListConfig ListConfig;
       
        private ListProvider<BuyAlternative, BuyAlternativeViewModel> _alternativesDataProvider; 

        protected override void Init()
        {
            base.Init();
            // The provider is created once per component, so repeated Init calls reuse it.
            // ProcessData relies on it already existing.
            if (_alternativesDataProvider == null)
            {
                _alternativesDataProvider =
                    new ListProvider<BuyAlternative, BuyAlternativeViewModel>(ListConfig)
                    {
                        UpdateDelegate = UpdateAlternative
                    };
            }
        }

        protected override void ProcessData(MultipleBuyAlternativesNotificationData data)
        {
            TitleLabel.text = data.Title;
            _alternativesDataProvider.UpdateData(data.Alternatives);
        }

        /// <summary>
        /// The binding step the provider calls for each entry in the list.
        /// </summary>
        private void UpdateAlternative(BuyAlternativeViewModel vm, BuyAlternative alternative)
        {
            vm.BuyAlternative = alternative;
        }
    }
    
    /// <summary>
    /// Data for the popup above: a title and the list of alternatives.
    /// </summary>
    public class MultipleBuyAlternativesNotificationData : INotificationData
    {
        public string Title { get; set; }
        public string Content { get; set; }

        public System.Collections.Generic.List<BuyAlternative> Alternatives { get; set; }
        public PopupPriority Priority { get; set; }
        public bool ShowInForeignPark { get; set; }
        public bool Minimizeable { get; set; }
    }
}
