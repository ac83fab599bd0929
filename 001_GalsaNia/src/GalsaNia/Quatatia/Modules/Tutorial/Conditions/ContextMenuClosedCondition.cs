/*
 * Advances when a context menu is hidden for a park object of a configured entity type and
 * template id. InitParam fills the type and id, Init subscribes to hide messages, and each
 * matching message adds 1 to Progress.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class ContextMenuClosedCondition : TutorialCondition
    {
        private GameEntityTypeZoo _type;
        private string _id;
        public ContextMenuClosedCondition(int id, IMessageBus bus, int target = 1) : base(id, bus, target)
        {
        }
        
        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "type")
                _type = (GameEntityTypeZoo)(GameEntityType)param.GetAttribute("value", string.Empty);
            if (param.GetAttribute("name", string.Empty) == "id")
                _id = param.GetAttribute("value", string.Empty);
        }
        
        protected override void Init()
        {
            Subscribed(_bus.Subscribe<HideContextMenuMessage>(OnHideContextMenu));
        }
        
        protected override void Deinit()
        {
        }
        
        private void OnHideContextMenu(HideContextMenuMessage msg)
        {
            // Both the entity type and the template's game_object_type must match. A parameter
            // that was never supplied leaves its field at its default, and that default then has
            // to match.
            var dataProvider = msg.Entity.GetModule<ParkObjectDataProvider>();
            if (dataProvider.GameEntityType == _type && dataProvider.Template.game_object_type == _id)
            {
                Progress++;
            }
        }
    }
}
