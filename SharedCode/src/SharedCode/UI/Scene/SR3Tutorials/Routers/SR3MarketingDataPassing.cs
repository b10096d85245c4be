/*
 * Gives access to the SR3 marketing tutorial's data store through one settable property.
 */
using Core.UI.Scene.SR3Tutorials;

namespace SharedCode.UI.Scene.SR3Tutorials.Routers
{
    public interface SR3MarketingDataPassing
    {
        TutorialsDataStore DataStore { get; set; }
    }
}
