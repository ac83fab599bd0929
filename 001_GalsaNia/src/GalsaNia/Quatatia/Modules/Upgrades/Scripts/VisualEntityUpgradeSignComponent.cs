/*
 * Puts a sign sprite on a building entity to show its current upgrade stage, and keeps the sign's
 * pose matched to the entity's flip. Start looks up the VisualGameEntityBinding in the parents and
 * removes this component if there is none. It also sets sorting and caches the flip state and the
 * BuildingUpgradeModule. Update then polls both each frame and redraws only when a value differs.
 */
using UnityEngine;

namespace Galsania.Quatatia.Modules.Upgrades.Scripts {
    /// <summary>
    /// Guarantees the SpriteRenderer that Start fetches with GetComponent.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class VisualEntityUpgradeSignComponent : MonoBehaviour {
        VisualGameEntityBinding _entityBinding;
        SpriteRenderer _sprite;
        bool _flipped;
        private Vector3 offsets = new Vector3( 1, 0, -5.3f );
        /// <summary>
        /// The flipped pose swaps the x and z offsets and adds a -90 degree turn about y.
        /// </summary>
        private Vector3 offsetsFlipped = new Vector3( 5.3f, 0, -1 );
        /// <summary>
        /// Starts at 0, and Start does not call UpdateVisual, so a building at stage 0 keeps
        /// whatever sprite the renderer already held.
        /// </summary>
        private int _upgradeStage;
        BuildingUpgradeModule _buildingUpgradeModule;

        /// <summary>
        /// The setter reloads the sprite only when the value actually changes, so polling every
        /// frame costs no loads.
        /// </summary>
        int _currentUpgradeStage
        {
            get { return _upgradeStage; }
            set
            {
                if ( _upgradeStage != value )
                {
                    _upgradeStage = value;
                    UpdateVisual();
                }
            }
        }

        public void Start()
        {
            _entityBinding = GetComponentInParent<VisualGameEntityBinding>();
            if ( _entityBinding == null )
            {
                Destroy( this );
                return;
            }
            _sprite = GetComponent<SpriteRenderer>();
            _sprite.sortingLayerName = "Objects";
            // Draws in the "Objects" layer, ordered by position among its siblings.
            _sprite.sortingOrder = transform.GetSiblingIndex();

            _flipped = _entityBinding.Entity.Spatial.Flipped;
            _buildingUpgradeModule = _entityBinding.Entity.GetModule<BuildingUpgradeModule>();
            UpdateTransform();
        }

        private void UpdateVisual()
        {
            Sprite sprite = null;
            // A stage of 0 or below clears the sprite, which hides the sign. Example: stage 2
            // loads "Sprites/Upgrades/upgrade_sign_level2".
            if ( _currentUpgradeStage > 0 )
            {
                sprite = Resources.Load<Sprite>( string.Format( "Sprites/Upgrades/upgrade_sign_level" + _currentUpgradeStage ) );
            }
            _sprite.sprite = sprite;
        }
        private void UpdateTransform()
        {
            if ( _flipped )
            {
                transform.localPosition = offsetsFlipped;
                transform.localRotation = Quaternion.Euler( new Vector3( 0, -90, 0 ) );
            }
            else
            {
                transform.localPosition = offsets;
                transform.localRotation = Quaternion.Euler( new Vector3( 0, 0, 0 ) );
            }
        }

        /// <summary>
        /// Relies on the references cached by a successful Start.
        /// </summary>
        public void Update()
        {
            if ( _buildingUpgradeModule.CurrentUpgradeStage != _currentUpgradeStage )
            {
                _currentUpgradeStage = _buildingUpgradeModule.CurrentUpgradeStage;
            }
            if ( _flipped != _entityBinding.Entity.Spatial.Flipped )
            {
                _flipped = _entityBinding.Entity.Spatial.Flipped;
                UpdateTransform();
            }
        }

    }
}
