using System.Threading;
using Core.BLE.Services.Mock;

namespace Core.Utility.Extentions
{
    /// <summary>
    /// Token helpers for anything that owns a cancellation source, such as a connected device.
    /// </summary>
    public static class CancellationMasterExtentions
    {
        /// <summary>
        /// A source that is cancelled when either the owner's source or the given token is. A
        /// missing or already cancelled owner source is replaced with a fresh one first, so an
        /// earlier cancellation does not stop new work.
        /// </summary>
        public static CancellationTokenSource GetCombinedSource(this ICancellationMaster master, CancellationToken cancellationToken = default)
        {
            if (master == null)
            {
                return null;
            }

            if (master.TokenSource == null || master.TokenSource.IsCancellationRequested)
            {
                master.TokenSource = new CancellationTokenSource();
            }

            return CancellationTokenSource.CreateLinkedTokenSource(master.TokenSource.Token, cancellationToken);
        }

        /// <summary>
        /// Cancels everything started with the owner's current source, then gives it a new one for
        /// the work that comes next.
        /// </summary>
        public static void CancelEverythingAndReInitialize(this ICancellationMaster master)
        {
            if (master == null)
            {
                return;
            }

            master.TokenSource?.Cancel();
            master.TokenSource = new CancellationTokenSource();
        }
    }
}
