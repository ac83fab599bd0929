namespace GalsaNia.Quatatia.Park.Factories
{
    public interface IGameObjectDefinitionRepository
    {
        /// <summary>
        /// The definition is added depending on a condition, keyed by a string id.
        /// </summary>
        void ConditionallyAddGameObjectDefinition(string id, GameObjectDefinition def);
    }
}
