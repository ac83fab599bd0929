namespace GalsaNia.Core.Application
{
    /// <summary>
    /// A service that the initializer sets going and tears down. The initializer takes services in
    /// order of Priority, then PriorityNum, lowest first.
    /// </summary>
    public interface IInitializable
    {
        bool IsInitialized { get; }

        InitPriority Priority { get; }

        int PriorityNum { get; }

        void Initialize();

        void DeInitialize();
    }
}
