/*
 * Provides a mutual-exclusion lock that works with await: LockAsync waits on a one-slot
 * AsyncSemaphore and hands back a Releaser whose Dispose frees that slot, so the lock is held for
 * the span of a using block.
 */
using System;
using System.Threading.Tasks;

namespace Core.Utility
{
    public class AsyncLock
    {
        private readonly AsyncSemaphore m_semaphore;
        private readonly Task<Releaser> m_releaser;

        public AsyncLock()
        {
            m_semaphore = new AsyncSemaphore(1);
            m_releaser = Task.FromResult(new Releaser(this));
        }

        public Task<Releaser> LockAsync()
        {
            var wait = m_semaphore.WaitAsync();
            // When the wait completed synchronously, the cached completed Releaser task is reused
            // so no allocation is needed; otherwise a continuation creates the Releaser once the
            // slot is granted.
            return wait.IsCompleted ?
                m_releaser :
                wait.ContinueWith((_, state) => new Releaser((AsyncLock)state),
                    this, System.Threading.CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public struct Releaser : IDisposable
        {
            private readonly AsyncLock m_toRelease;

            internal Releaser(AsyncLock toRelease) { m_toRelease = toRelease; }

            public void Dispose()
            {
                // A default Releaser has no lock to release, so disposing it does nothing.
                if (m_toRelease != null)
                    m_toRelease.m_semaphore.Release();
            }
        }
    }
}
