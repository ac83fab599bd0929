namespace GalsaNia.Quatatia.Modules.ActionReward.DataTransfer
{
    /// <summary>
    /// Reply to pickupConditionReward; Success comes back as a string.
    /// </summary>
    public class PickupConditionRewardResponse
    {
        public string Success;
    }
}
