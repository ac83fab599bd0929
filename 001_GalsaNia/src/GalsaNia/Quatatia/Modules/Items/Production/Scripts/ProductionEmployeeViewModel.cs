/*
 * Shows one employee slot of a production building in one of three forms: the assigned employee
 * with their bonus, an empty placeholder, or a locked slot with a level lock and a type icon.
 * Refresh first hides every optional element and then turns on only those that fit the slot's
 * state, so no element keeps a state from the previous slot. The player's level comes from the
 * level provider set in registerServices, which must have run before Refresh handles a locked
 * slot.
 */
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Production.Scripts
{
    public class ProductionEmployeeViewModel : ViewModelBehavior
    {
        public Image Image;
        public Image UpgradeIcon;
        public Image PremiumIcon;
        public Text Benefit;

        public LockComponent Lock;
        private VOProductionEmployeeSlot _slot;
        private IUserLevelProvider _levelProvider;

        protected override void registerServices()
        {
            base.registerServices();
            _levelProvider = _serviceLocator.GetService<IUserLevelProvider>();
        }

        public VOProductionEmployeeSlot Slot
        {
            get { return _slot; }
            private set { _slot = value; }
        }

        public void SetData(VOProductionEmployeeSlot slot)
        {
            Slot = slot;
            Refresh();
        }

        protected virtual void Refresh()
        {
            // A null slot hides the whole view.
            if (Slot == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            // Reset step: each optional element starts out hidden.
            if (Lock != null)
            {
                Lock.gameObject.SetActive(false);
            }
            if (Benefit != null)
            {
                Benefit.gameObject.SetActive(false);
            }
            if (UpgradeIcon != null)
            {
                UpgradeIcon.gameObject.SetActive(false);
            }
            if (PremiumIcon != null)
            {
                PremiumIcon.gameObject.SetActive(false);
            }

            //is unlocked slot
            if (Slot.Unlocked)
            {
                if (Image != null)
                {
                    Image.gameObject.SetActive(true);
                }
                // An unlocked slot with an employee shows the bonus text and the employee's own
                // sprite. Without an employee it shows a placeholder sprite loaded from Resources.
                if (Slot.AssignedEmployee != null)
                {
                    if (Benefit != null)
                    {
                        Benefit.gameObject.SetActive(true);
                        // BonusFactor 0.25 reads "+25%".
                        Benefit.text = "+" + (Slot.BonusFactor * 100f) + "%";
                    }
                    if (Image != null)
                    {
                        Image.sprite = Slot.AssignedEmployee.GetSprite();
                    }
                }
                else if (Image != null)
                {
                    //empty slot
                    Image.sprite = Resources.Load<Sprite>("Sprites/Icons/servant_invisible");
                }
            }
            else
            {
                //normal/premium slot
                if (Image != null)
                {
                    // Locked slots show no portrait, only the lock and the type icon.
                    Image.gameObject.SetActive(false);
                }

                // Example: MinLevel 10 with the player at level 8 shows the lock with 10. At level
                // 10 or higher no lock appears, only the type icon.
                if (Slot.MinLevel > _levelProvider.Level.Level)
                {
                    if (Lock != null)
                    {
                        Lock.gameObject.SetActive(true);
                        Lock.Locked = true;
                        Lock.MinLevel = Slot.MinLevel;
                    }
                }

                // Normal slots get neither icon.
                if (Slot.Type == VOProductionEmployeeSlot.SlotType.Premium)
                {
                    if (PremiumIcon != null)
                    {
                        PremiumIcon.gameObject.SetActive(true);
                    }
                }
                else if (Slot.Type == VOProductionEmployeeSlot.SlotType.Upgrade)
                {
                    if (UpgradeIcon != null)
                    {
                        UpgradeIcon.gameObject.SetActive(true);
                    }
                }
            }

        }

        public void Clicked()
        {
            // Passes this view to every EmployeeSlotClicked method on this object and its
            // ancestors, which can read Slot from it.
            gameObject.SendMessageUpwards("EmployeeSlotClicked", this);
        }
    }
}
