/*
 * Lists the kinds of visual effect.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
    /// <summary>
    /// Values are implicit, so the first member, PinEffectWater, is 0 and the default, while None
    /// is 3. Inserting a member shifts every later value.
    /// </summary>
    public enum EffectType
    {
        PinEffectWater,
        CollectTrash,
        AnimalPinEffect,
        None,
        CardFlipEffect,
        StarCollectedEffect,
        BabyPlacementEffect,
        PlacementSmokeEffect,
        ResourceGainEffect,
        MoneyGainEffect,
        XpGainEffect,
        HappinessGainEffect,
        TimeGainEffect,
        SpawnEmployeeEffect,
        ZoomEffect,
        RechargeEffect,
        PlacementDustEffect,
        PinDestructionEffect,
        ScrollingTextEffect,
        EventCurrencyEffect,
        NPCSpawn
    }
}
