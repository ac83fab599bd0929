namespace GalsaNia.Core.Application
{
    /// <summary>
    /// A service that the initializer sets going and tears down.
    /// </summary>
    public interface IInitializable
    {
        bool IsInitialized { get; }

        void Initialize();

        void DeInitialize();
    }
}
