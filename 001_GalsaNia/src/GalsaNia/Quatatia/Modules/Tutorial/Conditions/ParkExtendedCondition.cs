/*
 * Adds 1 to Progress for each park-resize message received after activation. InitParam reads no
 * parameters.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class ParkExtendedCondition : TutorialCondition
    {
        public ParkExtendedCondition(int id, IMessageBus bus) : base(id, bus, 1)
        {
        }
        
        public override void InitParam(IGraphSerializer param)
        {
            
        }
        


        protected override void Init()
        {
            Subscribed(_bus.Subscribe<ParkResizeMessage>(OnParkResize));
        }
        
        protected override void Deinit()
        {
        }
        
        private void OnParkResize(ParkResizeMessage msg)
        {
            Progress++;
        }
    }
    
}
