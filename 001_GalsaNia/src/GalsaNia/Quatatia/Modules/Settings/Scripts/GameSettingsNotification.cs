/*
 * Fills the advanced-settings popup from an ISettings object: each toggle shows one setting, and
 * the three visitor toggles each stand for one VisitorCap value. SettingsWindow.OnSaveSettings
 * later reads these toggles back, so the inversions here must match the ones there.
 */
using GalsaNia.Quatatia.Modules.Notifications;

using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
	public class GameSettingsNotification : AbstractNotification<GameSettingsNotificationData>
	{
		public Text Title;
		public Toggle VisitorsNone;
		public Toggle VisitorsMedium;
		public Toggle VisitorsHigh;
		public Toggle BlockMiniquests;
		public Toggle BlockInvites;
		public Toggle Sound;
		public Toggle HideSpecialNPCPublic;
		public Toggle NoAutoAcre;
		public Toggle AutoDeleteAcre;

		protected override void ProcessData(GameSettingsNotificationData data)
		{
			this.Title.text = data.Title;

			// Exactly one of the three is on when the level is one of these values; for any other
			// level all three are off.
			this.VisitorsNone.isOn = data.Settings.VisitorCapLevel == VisitorCap.None;
			this.VisitorsMedium.isOn = data.Settings.VisitorCapLevel == VisitorCap.CustomersOnly;
			this.VisitorsHigh.isOn = data.Settings.VisitorCapLevel == VisitorCap.All;

			// Only the Miniquests level turns this on; saving then writes either Miniquests or
			// None.
			this.BlockMiniquests.isOn = data.Settings.PopupNotificationFilterLevel == NotificationFilter.Miniquests;
			this.BlockInvites.isOn = !data.Settings.AllowFriendRequests;
			this.Sound.isOn = data.Settings.SoundEnabled;
			this.HideSpecialNPCPublic.isOn = data.Settings.HideSpecialNPCPublic;
			// The toggle shows the opposite of NoAutoAcre; the save inverts it again, so an
			// untouched toggle keeps the stored value.
			this.NoAutoAcre.isOn = !data.Settings.NoAutoAcre;
			this.AutoDeleteAcre.isOn = data.Settings.AutoDeleteAcre;
			
			var tutmgr = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Modules.Tutorial.ITutorialManager>();
			bool tutorialFinished = tutmgr.IsTutorialFinished("tutorial_020");

			// Visitor choices stay locked until that tutorial is finished; the other toggles are
			// usable either way.
			if (tutorialFinished)
			{
				this.VisitorsNone.interactable = true;
				this.VisitorsMedium.interactable = true;
				this.VisitorsHigh.interactable = true;
			}
			else
			{
				this.VisitorsNone.interactable = false;
				this.VisitorsMedium.interactable = false;
				this.VisitorsHigh.interactable = false;
			}
		}
	}
}
