using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// Why an entity cannot stand where it is; Display is the localized text shown to the player.
    /// </summary>
    public class NotPlacableReason
    {
        public static readonly NotPlacableReason PlaceOccupied = new NotPlacableReason("not_placable_place_occupied");
        public static readonly NotPlacableReason NoEnclosure = new NotPlacableReason("not_placable_no_enclosure");
        public static readonly NotPlacableReason NoMatchingEnclosure = new NotPlacableReason("not_placable_no_matching_enclosure");
        public static readonly NotPlacableReason NeededForBreeding = new NotPlacableReason("not_placable_needed_for_breeding");

        private readonly string _locaKey;

        private NotPlacableReason(string locaKey)
        {
            _locaKey = locaKey;
        }

        public string Display
        {
            get { return Loca.Get(_locaKey); }
        }
    }
}
