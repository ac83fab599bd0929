/*
 * Serializable plant state. The timer getters return remaining seconds, or 0 when a timer is null.
 * TemplateId maps to plant_id, which PlantNetwork uses to group plants of the same type.
 */
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.ValueObjects;

[System.Serializable]
[Newtonsoft.Json.JsonObject]
public class VOPlant : VOParkObject
{
    #region Parameters

    public int plant_id;
    public DeltaTime completion_delta_time;
    public DeltaTime next_acc_delta_time;
    public int productions_left;
    public int water_interval;
    public int water_speedup;

    #endregion

    #region Getter

    public int UntilNextAcceleration
    {
        get { return next_acc_delta_time != null ? this.next_acc_delta_time.GetRemainingSeconds() : 0; }
    }

    public int UntilCompletion
    {
        get {
            return this.completion_delta_time != null ? this.completion_delta_time.GetRemainingSeconds() : 0;
        }
    }

    public override int TemplateId
    {
        get{return this.plant_id;}
    }
    #endregion
}
