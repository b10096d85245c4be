/*
 * Gives access to the gradient graph scene's data store through a single settable property.
 */
namespace SharedCode.UI.Scene.DisplayGradientGraph
{
    public interface DisplayGradientGraphDataPassing
    {
        DisplayGradientGraphDataStore DataStore { get; set; }

    }
}
