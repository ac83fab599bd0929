/// <summary>
/// Defines a closed set of reasons why something cannot be placed, each carrying a display key
/// string. The constructor is private and the setters are private, so the twelve shared instances
/// built by the static constructor are the only ones. They are never reassigned from outside the
/// class. There is no equality override, so reasons are compared by reference; the same static
/// instance always stands for the same reason. ToString joins the class name and the key, giving
/// "NotPlacableReason: " followed by the key. The static constructor fills every property before
/// the class is first used.
/// </summary>
public class NotPlacableReason
{
    public static NotPlacableReason NotAnAnimal { get; private set; }
    public static NotPlacableReason NotEnoughPlace { get; private set; }
    public static NotPlacableReason WrongSpecies { get; private set; }
    public static NotPlacableReason PlaceOccupied { get; private set; }
    public static NotPlacableReason TooManyRoomMates { get; private set; }
    public static NotPlacableReason NoEnclosure { get; private set; }
    public static NotPlacableReason NoMatchingEnclosure { get; private set; }
    public static NotPlacableReason PlacedOnFence { get; private set; }
    public static NotPlacableReason WrongEnclosureType { get; private set; }
    public static NotPlacableReason AlreadyPlaced { get; private set; }
    public static NotPlacableReason EnclosureObjectFromOtherEnclosure { get; private set; }
    public static NotPlacableReason NeededForBreeding { get; private set; }

    public string Display { get; private set; }

    private NotPlacableReason(string display)
    {
        Display = display;
    }

    public override string ToString()
    {
        return GetType().Name + ": " + Display;
    }

    static NotPlacableReason()
    {
        NotAnAnimal = new NotPlacableReason("not_placable_reason_scrollingmessage_not_an_animal");
        NotEnoughPlace = new NotPlacableReason("not_placable_reason_scrollingmessage_not_enough_room");
        WrongSpecies = new NotPlacableReason("not_placable_reason_scrollingmessage_wrong_species");
        PlaceOccupied = new NotPlacableReason("not_placable_reason_scrollingmessage_place_occupied");
        TooManyRoomMates = new NotPlacableReason("not_placable_reason_scrollingmessage_too_many_animals");
        NoEnclosure = new NotPlacableReason("not_placable_reason_scrollingmessage_no_enclosure");
        PlacedOnFence = new NotPlacableReason("not_placable_reason_scrollingmessage_placed_on_enclosure_border");
        WrongEnclosureType = new NotPlacableReason("not_placable_reason_scrollingmessage_wrong_enclosuretype");
        AlreadyPlaced = new NotPlacableReason("not_placable_reason_scrollingmessage_already_placed");
        EnclosureObjectFromOtherEnclosure = new NotPlacableReason("not_placable_reason_scrollingmessage_enclosure_object_from_other_enclosure");
        NeededForBreeding = new NotPlacableReason("not_placable_reason_scrollingmessage_animal_breeding");
        NoMatchingEnclosure = new NotPlacableReason("not_placable_reason_scrollingmessage_no_matching_enclosure");
    }
}
