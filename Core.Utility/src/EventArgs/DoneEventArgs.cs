namespace Core.Utility.EventArgs
{
    /// <summary>
    /// Result of a finished platform operation; Data holds whatever the sender reports (the raw
    /// Bluetooth adapter state for IReceiverManager).
    /// </summary>
    public class DoneEventArgs : System.EventArgs
    {
        public object Data { get; set; }
    }
}
