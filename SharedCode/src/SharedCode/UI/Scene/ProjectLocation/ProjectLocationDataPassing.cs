/*
 * Gives access to the project location scene's data store through one settable property.
 */
namespace SharedCode.UI.Scene.ProjectLocation
{
    public interface ProjectLocationDataPassing
    {
        ProjectLocationDataStore DataStore { get; set; }

    }
}
