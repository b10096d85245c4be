using System.Collections.Generic;

namespace Core.Utility.EventArgs
{
    /// <summary>
    /// Data of a received or opened push notification, only its string values.
    /// </summary>
    public class NotificationReceivedEventArgs : System.EventArgs
    {
        public Dictionary<string, string> Data { get; set; }
    }
}
