using System;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Service;
using System.Runtime.Serialization;


namespace GalsaNia.Quatatia.Modules.Cards {
    /// <summary>
    /// Abstract card info for cards with a use action, such as its subclasses define in
    /// UseSpecialCard. Card holds the card the info belongs to. The default GetObjectData writes
    /// nothing, so a subclass that needs serialized state must override it.
    /// </summary>
    [JsonObject,Serializable]
    public abstract class SpecialCard : ISerializable, ICardInfo {
        protected SpecialCard() {
        }

        public ICard Card {
            get;
            set;
        }
        public abstract void UseSpecialCard();

        public virtual void GetObjectData( SerializationInfo info, StreamingContext context ) {
        }
    }
}
