/*
 * Exposes the threshold form's data store so it can be read or replaced.
 */
namespace Core.UI.Scene.NewThreshold
{
	public interface NewThresholdDataPassing
	{
        NewThresholdDataStore DataStore { get; set; }
    }
}
