namespace GalsaNia.Quatatia.Park.Factories
{
    public interface IGameObjectDefinitionRepository
    {
        /// <summary>
        /// Sets the definition for a string id, replacing any earlier one.
        /// </summary>
        void SetGameObjectDefinition(string id, GameObjectDefinition def);
    }
}
