/*
 * Pausable setup, plus a query for whether execution is ongoing.
 */
namespace Solmevio.Utils{
    public interface IPausable{

        void InitializePausable();

        bool IsExecuting();
    }
}
