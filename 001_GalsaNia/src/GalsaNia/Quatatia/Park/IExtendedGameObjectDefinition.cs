namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// Marks extra settings added to a game object definition, looked up there by type.
    /// </summary>
    public interface IExtendedGameObjectDefinition
    {
    }
}
