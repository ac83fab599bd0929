/*
 * Drives one row of the employee list, showing either an empty state or an occupied state with the
 * employee's name, sprite, contract expiry and workplace. The window's slot provider calls SetData
 * with an employee or with null, which stores it and redraws. Taps bubble up to the window through
 * SendMessageUpwards. The extend button hands an ExtendEmployeeRequest to the payment manager.
 * Services are fetched in registerServices, so that must happen before a workplace lookup or an
 * extension.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Employees.Payment;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class EmployeeWindowSlotViewModel: ViewModelBehavior
    {
        #region Data
        /// <summary>
        /// Null marks an empty slot. The window pads its list with nulls up to the maximum space.
        /// </summary>
        IEmployee _data;
        public IEmployee Employee { get { return _data; } }

        /// <summary>
        /// Exactly one of these two state roots is active after each Refresh.
        /// </summary>
        public RectTransform StateEmpty;
        public RectTransform StateOccupied;
        public Text Name;
        public Text WorkingPlace;
        public Text Expiration;
        public Image EmployeeImage;
        public Color WorkingColor;
        public Color NotWorkingColor;

        ICardManager _cardManager;
        IPaymentManager _paymentManager;
        EmployeePaymentService _paymentService;
        #endregion


        #region IView implementation
        /// <summary>
        /// Fills the card lookup used for workplace labels and the payment objects used by
        /// ExtendContract.
        /// </summary>
        protected override void registerServices()
        {
            base.registerServices();
            _cardManager = _serviceLocator.GetService<ICardManager>();
            _paymentManager = _serviceLocator.GetService<IPaymentManager>();
            _paymentService = _serviceLocator.GetService<EmployeePaymentService>();
        }

        /// <summary>
        /// The only way to change the row. It always redraws, so passing the same employee again
        /// still refreshes the texts.
        /// </summary>
        public void SetData(IEmployee data)
        {
            _data = data;
            Refresh();
        }

        /// <summary>
        /// Both states are switched off first so that only the matching one ends up visible. Name,
        /// image, expiry and workplace are each optional and skipped when not wired in the prefab.
        /// </summary>
        protected virtual void Refresh() {
            StateEmpty.gameObject.SetActive(false);
            StateOccupied.gameObject.SetActive(false);

            if (Employee == null) {
                StateEmpty.gameObject.SetActive(true);
            } else {
                StateOccupied.gameObject.SetActive(true);
                if (Name != null) {
                    Name.text = Employee.Name;
                }
                if (EmployeeImage != null) {
                    EmployeeImage.sprite = Employee.GetSprite();
                }

                if (Expiration != null) {
                    // Formats the absolute expiry time taken from the employee's delta time.
                    Expiration.text = DateUtils.DateString(Employee.ExpirationTime.DateTime);
                }

                if (WorkingPlace != null) {
                    if (Employee.Assignment != null) {
                        // Finds the card of the assignment's owner through its
                        // ParkObjectDataProvider card id. The owner must therefore carry that
                        // module, and the card must exist.
                        ICard card = _cardManager.GetCard(Employee.Assignment.Owner.GetModule<ParkObjectDataProvider>().CardId);
                        // Plants and enclosures get a generic label. Every other card type shows
                        // its own translated name.
                        if (card.type == CardType.Plant) {
                            WorkingPlace.text = Loca.Get("employees_window_slot_item_plant");
                        } else if (card.type == CardType.Enclosure) {
                            WorkingPlace.text = Loca.Get("employees_window_slot_item_enclosure");
                        } else {
                            WorkingPlace.text = card.Translation;
                        }
                    } else {
                        // An employee without an assignment is labelled as unassigned, whether or
                        // not it is working by its ids.
                        WorkingPlace.text = Loca.Get("employees_window_slot_item_noassignment");
                    }
                }
            }
        }
        #endregion

        //UI registered
        public void Selected() {
            // Reaches any EmployeeSlotSelected method on this object or its parents. This is how
            // EmployeeWindow learns which row was tapped.
            this.SendMessageUpwards("EmployeeSlotSelected", this);
        }

        public void ExtendContract()
        {
            // Empty rows cannot be extended. Price, confirmation and the server call are all
            // handled by the request.
            if (Employee != null) {
                ExtendEmployeeRequest request = new ExtendEmployeeRequest(Employee, _paymentService);
                _paymentManager.ExecuteRequest(request);
            }
        }
    }
}
