/*
 * Declares booster actions. All of them except GetRevealedCardsCount return void, so callers get
 * nothing back from them directly.
 */
namespace GalsaNia.Quatatia.Modules.Booster
{
    public interface IBoosterManager
    {
        void CheckForOpenBooster ();
        void OpenBooster (int qualityId);
        void RevealCard (int slotId);
        void RevealRandomCards (int boosterId);
        void GetBoosterCount ();
        void RedeemCards (int boosterId);
        int GetRevealedCardsCount();
    }
}
