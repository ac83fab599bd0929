/*
 * Immutable message carrying a sender and an entity; ContextMenuManager closes its open menu on it
 * without looking at Entity.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.Scripts
{
	public class HideContextMenuMessage : IMessage
	{
		private readonly object _sender;
		private readonly GameEntity _entity;

		public HideContextMenuMessage(object sender, GameEntity entity)
		{
			_sender = sender;
			_entity = entity;
		}

		public object Sender	
		{
			get { return _sender; }
		}

		public GameEntity Entity
		{
			get { return _entity; }
		}
	}
}
