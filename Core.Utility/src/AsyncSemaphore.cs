using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Utility
{
    /// <summary>
    /// A semaphore that is waited on asynchronously. WaitAsync returns a completed task while a
    /// slot is free; otherwise the caller is queued and released in arrival order by Release.
    /// </summary>
    public class AsyncSemaphore
    {
        private static readonly Task s_completed = Task.FromResult(true);
        private readonly Queue<TaskCompletionSource<bool>> m_waiters = new Queue<TaskCompletionSource<bool>>();
        private int m_currentCount;

        public AsyncSemaphore(int initialCount)
        {
            if (initialCount < 0)
                throw new System.ArgumentOutOfRangeException(nameof(initialCount));
            m_currentCount = initialCount;
        }

        public Task WaitAsync()
        {
            lock (m_waiters)
            {
                if (m_currentCount > 0)
                {
                    --m_currentCount;
                    return s_completed;
                }

                // Continuations run asynchronously so a releaser never runs the waiter's code
                // while holding the lock.
                var waiter = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                m_waiters.Enqueue(waiter);
                return waiter.Task;
            }
        }

        public void Release()
        {
            TaskCompletionSource<bool> toRelease = null;
            lock (m_waiters)
            {
                if (m_waiters.Count > 0)
                    toRelease = m_waiters.Dequeue();
                else
                    ++m_currentCount;
            }
            toRelease?.SetResult(true);
        }
    }
}
