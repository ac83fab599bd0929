/*
 * Fills the debris context menu after base setup. It takes the name and card icon from the
 * entity's DebrisDataProvider template.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using Galsania.Quatatia.Input.Scripts;
using System.Collections.Generic;

namespace GalsaNia.Assets.Quatatia.Park.Debris.Scripts
{
	public class ContextMenuDebris : ContextMenuBase
	{
		private DebrisDataProvider _dataProvider;

		public ContextMenuDebris()
		{
		}

		public override void Init(IEnumerable<ContextMenuButtonConfig> buttons)
		{
			base.Init(buttons);
			// Requires the entity to carry a DebrisDataProvider. Otherwise the next line
			// dereferences null.
			this._dataProvider = base.Entity.GetModule<DebrisDataProvider>();
			string gameObjectType = this._dataProvider.Template.game_object_type;
			// Uses the raw game_object_type as the localization key, without the "_name" suffix
			// that GetName adds.
			this.Name.text = Loca.Get(gameObjectType);
			this.CardImage.Icon.sprite = IconUtils.GetIcon("Debris/" + gameObjectType);
		}
	}
}
