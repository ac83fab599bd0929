/*
 * Popup view that asks the player to name a bred animal. ProcessData copies the texts from its
 * data object and stores the data's OnClose as the close callback. LateInit hands the data's
 * animal to the image. The typed name stays in NameInput, where the placement input mode reads it
 * when the popup closes.
 */
using GalsaNia.Quatatia.Modules.Notifications;

using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Animals.Scripts;

using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Breeding.Notifications;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Breeding.Notifications
{
	public class ChooseBreededAnimalNameNotification : AbstractNotification<ChooseBreededAnimalNameNotificationData>
	{
		public Text Title;
		public Text SubTitle;

		public Text Content1;
		public Text Content2;

		public InputField NameInput;

		public AnimalImage Image;

		public ChooseBreededAnimalNameNotification()
		{

		}

        protected override void registerServices()
        {
            base.registerServices();
        }

		protected override void ProcessData(ChooseBreededAnimalNameNotificationData data)
		{
	        _onClose = data.OnClose;

	        this.Title.text = data.Title;
	        this.SubTitle.text = data.SubTitle;
			this.Content1.text = data.Content;
			this.Content2.text = data.Content2;


		}

		protected override void LateInit()
		{
			base.LateInit();

			// Direct cast, so this popup must be given ChooseBreededAnimalNameNotificationData or
			// the cast throws.
			Image.AnimalData = ((ChooseBreededAnimalNameNotificationData)this.GetData()).AnimalData;
		}
	}
}
