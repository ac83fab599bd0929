/*
 * Shows a breeding sign on this object's sprite while the enclosure module of the parent entity
 * reports IsBreeding, and clears the sprite otherwise. Start fetches the message bus, finds the
 * parent entity binding and its EnclosureContainerModule, then sets the sorting layer, loads the
 * icon and applies it once. After that, Update checks IsBreeding every frame and touches the
 * sprite only when the value differs from the cached flag.
 */
using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Assets.Quatatia.Modules.Breeding.Scripts
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class VisualEntitySignComponent : MonoBehaviour
    {
        private VisualGameEntityBinding _entityBinding;
        private SpriteRenderer _sprite;
        private Sprite _iconSprite;
        private EnclosureContainerModule _module;
        private IMessageBus _bus;

        /// <summary>
        /// Starts false, so a module that is already breeding at startup differs on the first
        /// Update and the sprite is applied once more.
        /// </summary>
        private bool _isBreeding = false;

        public void Start()
        {
            this._bus = ServiceLocator.Instance.GetService<IMessageBus>();

            PrepareEntity();
            PrepareSprite();

            CheckSprite();
        }

        private void PrepareEntity()
        {
            _entityBinding = GetComponentInParent<VisualGameEntityBinding>();
            if (_entityBinding == null)
            {
                // Removes only this component; _module stays null, so the CheckSprite calls still
                // made from Start do nothing.
                Destroy(this);
                return;
            }
            this._module = this._entityBinding.Entity.GetModule<EnclosureContainerModule>();
        }

        private void PrepareSprite()
        {
            _sprite = GetComponent<SpriteRenderer>();

            _sprite.sortingLayerName = "Objects";
            // The order follows the sibling index, so later siblings draw above earlier ones
            // within the Objects layer.
            _sprite.sortingOrder = this.transform.GetSiblingIndex();

            _iconSprite = Resources.Load<Sprite>(string.Format("Sprites/breeding_sign"));

            CheckSprite();
        }

        private void CheckSprite()
        {
            if (_sprite != null && this._module != null)
            {   
                _sprite.sprite = _module.IsBreeding ? _iconSprite : null;
            }
        }

        public void Update()
        {
            if (this._module != null && this._module.IsBreeding != this._isBreeding) {
                this.CheckSprite ();

                this._isBreeding = this._module.IsBreeding;
            }
        }
    }
}
