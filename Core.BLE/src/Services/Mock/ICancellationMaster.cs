/*
 * Gives an implementer a settable CancellationTokenSource that callers can read or replace.
 */
using System.Threading;
using Core.BLE.EventArgs;
using Core.Utility.Extentions;

namespace Core.BLE.Services.Mock
{
    public interface ICancellationMaster
    {
        CancellationTokenSource TokenSource { get; set; }
    }
}
