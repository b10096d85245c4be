using System;
using Core.Utility.EventArgs;

namespace Core.Utility.Services
{
    /// <summary>
    /// Listens to the platform's Bluetooth adapter state broadcasts. BluetoothStateChanged carries
    /// the raw adapter state in DoneEventArgs.Data.
    /// </summary>
    public interface IReceiverManager
    {
        event EventHandler<DoneEventArgs> BluetoothStateChanged;

        void registerBluetoothStateChangedReceiver();

        void unregisterBluetoothStateChangedReceiver();
    }
}
