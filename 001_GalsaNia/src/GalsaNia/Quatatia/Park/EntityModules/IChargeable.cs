/*
 * Chargeable module: it can be charged directly or by card id, and exposes read-only Charged and
 * CanActivate state.
 */
namespace GalsaNia.Quatatia.Park.EntityModules
{
    public interface IChargeable
    {
        void Charge();

        void ChargeByCard(int cardId);

        bool Charged
        {
            get;
        }

        bool CanActivate
        {
            get;
        }
    }
}
