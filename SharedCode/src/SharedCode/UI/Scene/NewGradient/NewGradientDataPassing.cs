/*
 * Gives access to the new gradient scene's data store through one settable property.
 */
namespace SharedCode.UI.Scene.NewGradient
{
    public interface NewGradientDataPassing
    {
        NewGradientDataStore DataStore { get; set; }

    }
}
