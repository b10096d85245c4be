/// <summary>
/// Pairs a number of minutes with the label shown for it.
/// </summary>
public class Interval
{
    public int Minutes { get; set; }

    public string FriendlyName { get; set; }
}
