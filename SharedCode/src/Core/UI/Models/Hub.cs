using Core.Authentication.Model;

namespace Core.UI.Models
{
    /// <summary>
    /// The device record of a SmartHub phone: the usual device fields plus its status.
    /// </summary>
    public class Hub : DeviceApp
    {
        public HubStatus HubStatus { get; set; }
    }
}
