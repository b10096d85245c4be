/*
 * Listens for Android's Bluetooth adapter state broadcasts and republishes them as .NET events.
 * BluetoothStateChangedReceiver turns each matching intent into a DoneEventArgs holding the raw
 * integer state. ReceiverManager registers that receiver on the application context and forwards
 * its event through its own BluetoothStateChanged. A static list records which receivers this code
 * has registered, so register and unregister calls can be repeated without registering twice or
 * unregistering a receiver that is not registered.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Net.Wifi;
using Android.Views.Accessibility;
using Core.Utility;
using Core.Utility.EventArgs;
using Core.Utility.Services;

namespace SharedCode.Utility.Droid.Services {
    public class BluetoothStateChangedReceiver : BroadcastReceiver {
        internal event EventHandler<DoneEventArgs> BluetoothStateChanged = delegate {

        };

        public BluetoothStateChangedReceiver() {
        }

        public override void OnReceive(Context context, Intent intent) {
            if (intent.Action.Equals(Android.Bluetooth.BluetoothAdapter.ActionStateChanged)) {
                // int.MinValue marks a broadcast that lacked the state extra; it is passed on
                // unchanged.
                int state = intent.GetIntExtra(Android.Bluetooth.BluetoothAdapter.ExtraState, int.MinValue);
                BluetoothStateChanged?.Invoke(this, new DoneEventArgs { Data = state });
            }
        }
    }

    public class ReceiverManager : IReceiverManager {
        /// <summary>
        /// Static, so the list is shared by every ReceiverManager instance in the process.
        /// </summary>
        static List<BroadcastReceiver> receivers = new List<BroadcastReceiver>();
        public event EventHandler<DoneEventArgs> BluetoothStateChanged = delegate {
        };

        Context appContext = Android.App.Application.Context;

        BluetoothStateChangedReceiver bluetoothStateChangedReceiver;
        IntentFilter bluetoothStateChangedIntentFilter;

        Intent registerReceiver(BroadcastReceiver receiver, IntentFilter intentFilter) {
            receivers.Add(receiver);
            return appContext.RegisterReceiver(receiver, intentFilter);
        }

        bool isReceiverRegistered(BroadcastReceiver receiver) {
            return receivers.Contains(receiver);
        }

        void unregisterReceiver(BroadcastReceiver receiver) {
            if (isReceiverRegistered(receiver)) {
                receivers.Remove(receiver);
                appContext.UnregisterReceiver(receiver);
            }
        }

        public void registerBluetoothStateChangedReceiver() {
            // Returns early while the current receiver is still registered. After an unregister
            // the old instance is no longer in the list, so a fresh receiver and filter are
            // created.
            if (bluetoothStateChangedReceiver != null && isReceiverRegistered(bluetoothStateChangedReceiver)) {
                return;
            }

            bluetoothStateChangedReceiver = new BluetoothStateChangedReceiver();
            bluetoothStateChangedIntentFilter = new IntentFilter(Android.Bluetooth.BluetoothAdapter.ActionStateChanged);
            registerReceiver(bluetoothStateChangedReceiver, bluetoothStateChangedIntentFilter);
            // Forwards the receiver's event to this manager's subscribers, with the manager as
            // sender.
            bluetoothStateChangedReceiver.BluetoothStateChanged += (sender, e) => {
                BluetoothStateChanged(this, e);
            };
        }
        public void unregisterBluetoothStateChangedReceiver() {
            // Does nothing if the receiver was never created or is already unregistered, because a
            // null or unlisted receiver is not in the list.
            unregisterReceiver(bluetoothStateChangedReceiver);
        }
    }
}
