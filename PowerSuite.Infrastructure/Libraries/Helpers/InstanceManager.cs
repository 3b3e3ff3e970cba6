using System.Threading;

namespace PowerSuite.Infrastructure.Libraries.Helpers
{
    /// <summary>
    /// Helpers for the running instance.
    /// </summary>
    public static class InstanceManager
    {
        /// <summary>
        /// Blocks the calling thread for the given time.
        /// </summary>
        public static void LockThread(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }
}
