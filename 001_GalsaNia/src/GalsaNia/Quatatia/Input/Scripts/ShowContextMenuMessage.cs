/*
 * Immutable message that bundles a sender, a game entity and an IContextMenuProvider. It
 * implements IMessage itself, so it keeps its own sender field. The constructor stores all three
 * values exactly as given, with no null checks.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.ContextMenu;

namespace GalsaNia.Quatatia.Input.Scripts
{
    public class ShowContextMenuMessage : IMessage
    {
        private readonly GameEntity _entity;
        private readonly object _sender;
        private readonly IContextMenuProvider _contextMenuProvider;

        public ShowContextMenuMessage(object sender, GameEntity entity, IContextMenuProvider contextMenuProvider)
        {
            _entity = entity;
            _sender = sender;
            _contextMenuProvider = contextMenuProvider;
        }

        public Object Sender
        {
            get { return _sender; }
        }

        public GameEntity Entity
        {
            get { return _entity; }
        }

        public IContextMenuProvider ContextMenuProvider
        {
            get { return _contextMenuProvider; }
        }
    }
}
