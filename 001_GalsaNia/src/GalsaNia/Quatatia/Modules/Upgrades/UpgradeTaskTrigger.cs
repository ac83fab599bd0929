/*
 * Task triggers that fire on an UpgradeFinishedMessage for a park object of a given
 * GameObjectType. They subscribe in the constructor and register the subscription through
 * AddSubscription. UpgradeTaskTrigger also requires a specific upgrade stage, while
 * UpgradeTypeTaskTrigger accepts any stage.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Park;
using System;

namespace GalsaNia.Quatatia.Modules.Upgrades {
    public class UpgradeTaskTrigger : BaseTaskTrigger {
        protected int _upgradeStage;
        protected string _gameObjectType;

        public UpgradeTaskTrigger ( IMessageBus messageBus, string gameObjectType, int upgradeStage ) {
            _gameObjectType = gameObjectType;
            _upgradeStage = upgradeStage;
            AddSubscription( messageBus.Subscribe<UpgradeFinishedMessage>( OnUpgradeFinished ) );
        }

        private void OnUpgradeFinished ( UpgradeFinishedMessage msg ) {
            if ( CheckTrigger( msg.Upgrade, msg.Entity ) ) {
                Trigger();
            }
        }

        /// <summary>
        /// Both the Stage and the type must match. Example: with stage 2, finishing stage 2 on a
        /// building of that type fires, but stage 1 does not. The entity must carry a
        /// ParkObjectDataProvider.
        /// </summary>
        protected virtual bool CheckTrigger( VOUpgrade upgrade, GameEntity entity ) {
            if ( upgrade.Template.Stage == _upgradeStage
                && entity.GetModule<ParkObjectDataProvider>().GameObjectType == _gameObjectType ) {
                return true;
            }
            return false;
        }
    }

    public class UpgradeTypeTaskTrigger : UpgradeTaskTrigger {
        /// <summary>
        /// The stage 0 only fills the base constructor, and the override below never reads it.
        /// </summary>
        public UpgradeTypeTaskTrigger ( IMessageBus messageBus, string gameObjectType ) : base( messageBus, gameObjectType, 0 ) {
        }

        protected override bool CheckTrigger( VOUpgrade upgrade, GameEntity entity ) {
            if ( entity.GetModule<ParkObjectDataProvider>().GameObjectType == _gameObjectType ) {
                return true;
            }
            return false;
        }
    }
}
