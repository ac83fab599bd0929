/*
 * Park manager for another user's park. It returns the park id passed at construction as ParkId,
 * loads nothing on init and ignores resize requests.
 */
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Sound;

namespace GalsaNia.Quatatia.Games.FarmMobile
{
	public class FarmMobileFriendParkManager : FarmMobileParkManager
	{
		private readonly int _parkId;
		
		public FarmMobileFriendParkManager(IGameEntityFactory factory, IMessageBus messageBus, ParkService parkService, 
		                                   IEntityManager entityManager, IUserManager userManager, IPathManager pathManager,
		                                   int parkId) : base(factory, messageBus, parkService, entityManager, userManager, pathManager)
		{
			_parkId = parkId;
		}

		protected override int ParkId {
			get {
				return _parkId;
			}
		}
		
		/// <summary>
		/// An empty override, so this class does none of the base loading on init.
		/// </summary>
		protected override void LoadParkOnInit(){}
	
		/// <summary>
		/// An empty override, so resize data is dropped and statics are not respawned.
		/// </summary>
		public override void ResizePark(Quatatia.ValueObjects.VOPark newData){}
	}
}
