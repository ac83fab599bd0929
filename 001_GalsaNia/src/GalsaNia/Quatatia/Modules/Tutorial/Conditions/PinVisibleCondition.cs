/*
 * Advances when a pin of a configured type is shown. Its owner's entity type and object name can
 * also be required when the owner is a park object. Each show-pin message that passes every filter
 * adds 1 to Progress.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class PinVisibleCondition : TutorialCondition
    {
        string _pinType;
        GameEntityTypeZoo _gameEntityType;
        private string _gameEntityName;
        public PinVisibleCondition(int id, IMessageBus bus) : base(id, bus, 1)
        {
        }
        
        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "pinType")
                _pinType = param.GetAttribute("value", string.Empty);
            if (param.GetAttribute("name", string.Empty) == "entityType")
                _gameEntityType = (GameEntityTypeZoo)(GameEntityType)param.GetAttribute("value", string.Empty);
            if (param.GetAttribute("name", string.Empty) == "entityName")
                _gameEntityName = param.GetAttribute("value", string.Empty);
        }
        
        protected override void Init()
        {
            Subscribed(_bus.Subscribe<ShowPinMessage>(OnShowPin));
        }
        
        protected override void Deinit()
        {
        }
        
        private void OnShowPin(ShowPinMessage msg) 
        {
            
            var gameEntityTypeCheck = true;
            // The type filter is skipped while _gameEntityType is null, or when the owner carries
            // no ParkObjectDataProvider.
            if (_gameEntityType != null && msg.Owner.HasModule<ParkObjectDataProvider>())
            {
                var dataProvider = msg.Owner.GetModule<ParkObjectDataProvider>();
                gameEntityTypeCheck = dataProvider.GameEntityType == _gameEntityType;
            }
            var gameEntityNameCheck = true;
            if (_gameEntityName != null && msg.Owner.HasModule<ParkObjectDataProvider>())
            {
                var dataProvider = msg.Owner.GetModule<ParkObjectDataProvider>();
                // Matches against the provider's GameObjectType property. The name filter is
                // skipped under the same two conditions as the type filter.
                gameEntityNameCheck = dataProvider.GameObjectType == _gameEntityName;
            }
            // The pin type must always be equal. With "pinType" unset, only a null PinType
            // matches.
            if (gameEntityNameCheck &&
                gameEntityTypeCheck &&
                msg.PinType == _pinType)
            {
                Progress++;
            }
        }
        
    }
}
