/*
 * Data record holding an id, a name, condition and reward strings, and a retrieved integer.
 */
namespace GalsaNia.Quatatia.Modules.ActionReward.DataTransfer 
{
    public class ConditionReward
    {
        public int Id;
        public string Name;
        public string Condition;
        public string Reward;
        public int Retrieved;
    }
}
