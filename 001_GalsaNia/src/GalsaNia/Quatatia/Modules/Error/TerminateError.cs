/*
 * Lists fatal error causes with fixed values 0 to 2.
 */
namespace GalsaNia.Quatatia.Modules.Error
{
    public enum TerminateError
    {
        UncaughtException = 0,
        CriticalCommunicationFault = 1,
        CriticalCommunicationTimeout = 2
    }
}
