using GalsaNia.Core.Game.Entities;
using Galsania.Quatatia.Modules.Merchant.ValueObjects;
using UnityEngine;

namespace Galsania.Quatatia.Modules.Merchant
{
	/// <summary>
	/// Ties a merchant standing in the park to the task slot it offers; the slot is null while
	/// the merchant is leaving.
	/// </summary>
	public class MerchantEntityModule : IGameEntityModule
	{
		public MerchantEntityModule()
		{
			Color = Color.white;
		}

		public GameEntity Owner { get; set; }

		public VOMerchantTaskSlot Slot { get; set; }

		public SetAnimator SetAnimator { get; set; }

		public Color Color { get; private set; }
	}
}
