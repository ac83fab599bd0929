namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// Marks a module of an entity that lives inside an enclosure.
    /// </summary>
    public interface IEnclosureObjectModule
    {
    }
}
