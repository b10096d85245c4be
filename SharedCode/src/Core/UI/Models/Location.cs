namespace Core.UI.Models
{
    /// <summary>
    /// A GPS position in degrees.
    /// </summary>
    public class Location
    {
        public float Latitude { get; set; }
        public float Longitude { get; set; }
    }
}
