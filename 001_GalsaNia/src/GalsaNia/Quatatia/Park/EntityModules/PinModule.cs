/*
 * Keeps the pins shown on one owning entity and announces changes over the message bus. Visible
 * pins are kept in a list with at most one config per pin type, in the order they were first
 * shown. ShowPin publishes a message only when its type is new. HidePin only drops the config from
 * the list. PinClicked first lets the owner's handler modules react, then removes the pin if its
 * config asks for that. When an owner exists, it publishes the click, a request to hide the
 * context menu and a destruction effect. Clearing the owner drops every visible pin.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Rewards.Messages;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    public class PinModule : IGameEntityModule, IPinProvider
    {
        private List<PinConfig> _visiblePins;

        private IMessageBus _messageBus;

        /// <summary>
        /// Counts instances that have been constructed and not yet finalized. It is shared by every
        /// PinModule.
        /// </summary>
        public static int InstanceCount;

        public PinModule(IMessageBus messageBus)
        {
            _messageBus = messageBus;
            _visiblePins = new List<PinConfig>();
            InstanceCount++;
        }

        ~PinModule()
        {
            InstanceCount--;
        }

        /// <summary>
        /// Returns null rather than throwing when the module has no owner or the owner has no
        /// spatial part.
        /// </summary>
        public Cell GetPinCell()
        {
            if (Owner == null || Owner.Spatial == null) return null;
            return Owner.Spatial.Cell;
        }

        public GameEntity Entity
        {
            get { return Owner; }
        }

        private float _offsetX;
        private float _offsetY;

        public float GetOffsetX()
        {
            return _offsetX;
        }

        public float GetOffsetY()
        {
            return _offsetY;
        }

        public void SetOffset(float x, float y)
        {
            _offsetX = x;
            _offsetY = y;
        }

        public virtual void PinClicked(string pinType)
        {
            // Skipped when the module has no owner.
            // ToArray copies the list so a handler may change the owner's modules.
            if (Owner != null)
            foreach (var client in Owner.GetModules<IPinActionHandler>().ToArray())
            {
                //A client is responsible for asking itself whether it should do something.
                client.CommitPinAction(pinType);
            }
            // The lookup and removal run whether or not there is an owner, so a RemoveOnClick pin
            // is dropped even when no messages follow.
            var pin = _visiblePins.FirstOrDefault(p => p.PinType == pinType);
            if (pin != null && pin.RemoveOnClick)
            {
                _visiblePins.Remove(pin);
            }
            
            // Every message below needs the owner as its entity, so nothing is published without
            // one.
            if (Owner == null)
                return;
            _messageBus.Publish(new PinClickedMessage(this, Owner, pinType));
            _messageBus.Publish(new HideContextMenuMessage(this, Owner));
            _messageBus.Publish(new ShowEffectMessage(this, EffectType.PinDestructionEffect){ EffectTarget = Owner, GameCell = Owner.Spatial.Cell }); 
        }

        public void ShowPin(string pinType, int depth = 1)
        {
            ShowPin(new PinConfig(pinType, null, float.PositiveInfinity), depth);
        }

        /// <summary>
        /// A second call with an already visible type is ignored completely: no message is sent and
        /// the new config is not stored. The first config therefore keeps its settings until that
        /// type is hidden.
        /// </summary>
        public void ShowPin(PinConfig config, int depth = 1)
        {
            var visible = false;
            for (int i = 0; i < _visiblePins.Count; i++)
            {
                if (_visiblePins[i].PinType == config.PinType)
                {
                    visible = true;
                    break;
                }
            }

            if (!visible)
            {
                _messageBus.Publish(new ShowPinMessage(this, config.PinType, Owner, depth));
                _visiblePins.Add(config);
            }
        }

        /// <summary>
        /// Removes only the stored config for this type. No message is published, and nothing
        /// happens if the type is not visible.
        /// </summary>
        public virtual void HidePin(string pinType, EffectConfig effectConfig = null)
        {
            PinConfig pin = null;

            for (int i = 0; i < _visiblePins.Count; i++)
            {
                if (_visiblePins[i].PinType == pinType)
                {
                    pin = _visiblePins[i];
                    break;
                }
            }

            if (pin != null)
            {
                _visiblePins.Remove(pin);
            }
        }

        public GameEntity Owner 
        { 
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
                if (_owner == null)
                {
                    _visiblePins.Clear();
                }
            }
        }

        private GameEntity _owner;
        public IEnumerable<PinConfig> VisiblePins
        {
            get { return _visiblePins; }
        }

        /// <summary>
        /// The earliest shown pin that is still visible, or null when none are.
        /// </summary>
        public PinConfig PinToShow
        {
            get { return _visiblePins.Count > 0 ? _visiblePins[0] : null; }
        }
    }
}
