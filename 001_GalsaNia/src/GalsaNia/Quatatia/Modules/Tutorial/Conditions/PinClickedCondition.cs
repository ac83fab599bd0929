/*
 * Advances when a pin of a configured type is clicked. The match can be narrowed to pins whose
 * owner is a park object of a given entity type or object name. InitParam fills the three filters
 * from parameter nodes, and each click message that passes all of them adds 1 to Progress.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class PinClickedCondition : TutorialCondition
    {
        private string _pinType;
        private GameEntityTypeZoo _gameEntityType;
        private string _gameEntityName;
        
        public PinClickedCondition(int id, IMessageBus bus) : base(id, bus, 1)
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
            Subscribed(_bus.Subscribe<PinClickedMessage>(OnPinClicked));
        }
        
        protected override void Deinit()
        {
        }
        
        private void OnPinClicked(PinClickedMessage msg)
        {
            var gameEntityTypeCheck = true;
            // If _gameEntityType is null, or the owner lacks a ParkObjectDataProvider, this check
            // stays true. The filter therefore only applies to park objects.
            if (_gameEntityType != null && msg.Owner.HasModule<ParkObjectDataProvider>())
            {
                var dataProvider = msg.Owner.GetModule<ParkObjectDataProvider>();
                gameEntityTypeCheck = dataProvider.GameEntityType == _gameEntityType;
            }
            var gameEntityNameCheck = true;
            if (_gameEntityName != null && msg.Owner.HasModule<ParkObjectDataProvider>())
            {
                var dataProvider = msg.Owner.GetModule<ParkObjectDataProvider>();
                // Compares the provider's GameObjectType, not the template's game_object_type.
                gameEntityNameCheck = dataProvider.GameObjectType == _gameEntityName;
            }
            // The pin type is always compared. Without a "pinType" parameter, _pinType stays null
            // and only pins whose PinType is null match. Example: entityName is set, the owner has
            // no provider and the pin type is equal, which gives +1.
            if (gameEntityNameCheck &&
                gameEntityTypeCheck &&
                msg.PinType == _pinType)
            {
                Progress++;
            }
        }
    }
}
