// Replacement for the maker's SeltaVel.Core.Threading: a named worker thread, written from its callers.
using System.Threading;

namespace SeltaVel.Core.Threading
{
    /// <summary>
    /// Calls Update over and over on a background thread from construction until Stop.
    /// </summary>
    public abstract class DedicatedThread
    {
        private volatile bool _running = true;

        /// <summary>
        /// Update sleeps on this while it has nothing to do; a new request sets it.
        /// </summary>
        protected readonly AutoResetEvent WaitHandle = new AutoResetEvent(false);

        protected DedicatedThread(string name)
        {
            new Thread(Loop) { Name = name, IsBackground = true }.Start();
        }

        private void Loop()
        {
            while (_running)
            {
                Update();
            }
        }

        protected abstract void Update();

        protected virtual void TearDown()
        {
            _running = false;
            WaitHandle.Set();
        }

        /// <summary>
        /// Called by the game to end the thread.
        /// </summary>
        public void Stop() => TearDown();
    }
}
