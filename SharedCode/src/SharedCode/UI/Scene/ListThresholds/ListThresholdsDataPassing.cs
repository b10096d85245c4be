/*
 * Gives access to the threshold list scene's data store through one settable property.
 */
namespace SharedCode.UI.Scene.ListThresholds
{
    public interface ListThresholdsDataPassing
    {
        ListThresholdsDataStore DataStore { get; set; }

    }
}
