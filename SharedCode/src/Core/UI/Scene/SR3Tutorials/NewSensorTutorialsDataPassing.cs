/*
 * Exposes the tutorial screens' data store so it can be read or replaced.
 */
namespace Core.UI.Scene.SR3Tutorials
{
    public interface NewSensorTutorialsDataPassing
    {
        TutorialsDataStore DataStore { get; set; }
    }
}
