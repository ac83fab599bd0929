/*
 * Advances when a park object of a configured type and template id appears in the player's park.
 * Two messages feed it. Each matching newly built entity adds 1. Each complete-park-handled
 * message adds 1 if any existing entity matches.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class GameEntityInParkCondition : TutorialCondition
    {
        private GameEntityTypeZoo _type;
        private string _id;
        public GameEntityInParkCondition(int id, IMessageBus bus, int target = 1) : base(id, bus, target)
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
            Subscribed(_bus.Subscribe<GameEntityBuiltMessage>(OnEntityBuilt));
            Subscribed(_bus.Subscribe<CompleteParkHandledMessage>(OnParkHandled));
        }
        
        private void OnParkHandled(CompleteParkHandledMessage msg)
        {
            // The entities are already filtered by _type, so only the template id is compared. The
            // own instance's entity manager is queried when the message arrives.
            var entities = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(_type);
            // Adds at most 1 per message however many entities match. A build followed by a
            // park-handled message with that entity still present adds 2 in total.
            if (entities.Any(e=>e.GetModule<ParkObjectDataProvider>().Template.game_object_type == _id))
            {
                Progress++;
            }
        }

        private void OnEntityBuilt(GameEntityBuiltMessage msg)
        {
            var dataProvider = msg.GameEntity.GetModule<ParkObjectDataProvider>();
            if (dataProvider.GameEntityType == _type && dataProvider.Template.game_object_type == _id)
            {
                Progress++;
            }
        }

        protected override void Deinit()
        {
        }
    }
}
