/*
 * Debris context menu that shows no action buttons, only the debris name and an icon picked from
 * the debris template's object type.
 */
using System.Collections.Generic;
using Galsania.Quatatia.Input.Scripts;
using GalsaNia.Assets.Quatatia.Park.Debris;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Assets.Quatatia.Input.Scripts
{
	public class ContextMenuDebris : ContextMenuBase
	{
		public override void Init(IEnumerable<ContextMenuButtonConfig> buttons)
		{
			base.Init(buttons);
			// base.Init has already bound the configs; clearing them here leaves every slot
			// without a config, so each button hides itself.
			DeinitAllButtons();
			Refresh();
		}

		/// <summary>
		/// Replaces the base Refresh entirely, so the card image, info and time display logic never
		/// run for debris.
		/// </summary>
		public override void Refresh()
		{
			Name.text = Entity.GetModule<IContextMenuNameProvider>().GetName();
			CardImage.Icon.sprite = IconUtils.GetIcon("Debris/" + Entity.GetModule<DebrisDataProvider>().Template.game_object_type);
		}
	}
}
