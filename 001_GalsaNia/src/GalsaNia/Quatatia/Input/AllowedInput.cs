namespace GalsaNia.Quatatia.Input
{
    /// <summary>
    /// The kinds of input the player may use, as flags; All (7) allows every kind, which is what
    /// ParkInputComponent starts with.
    /// </summary>
    [System.Flags]
    public enum AllowedInput : uint
    {
        All = 7
    }
}
