using System.Collections;

namespace BelroLix.Core
{
    /// <summary>
    /// Runs the online services' polling coroutines; the services are plain classes and need a
    /// MonoBehaviour to run them.
    /// </summary>
    public interface ICoroutineStarter
    {
        void ExecuteCoroutine(IEnumerator routine);
    }
}
