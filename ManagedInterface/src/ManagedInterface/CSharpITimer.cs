/*
 * Declares a timer contract with a single stopTimer call.
 */
namespace ManagedInterface
{
    public interface CSharpITimer
    { 
        void stopTimer();
    }
}
