/*
 * Message that carries a PlacementButtonTypes value and an optional text, and passes its sender on
 * to MessageBase; Info stays null unless the caller supplies it.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.Scripts
{
    public class SetPlacementButtonActiveMessage : MessageBase
    {
        private readonly PlacementButtonTypes _types;

        public SetPlacementButtonActiveMessage(Object sender, PlacementButtonTypes types, string info = null)
            : base(sender)
        {
            _types = types;
            Info = info;
        }

        public string Info { get; private set; }

        public PlacementButtonTypes Types
        {
            get { return _types; }
        }
    }
}
