/*
 * Gives access to the gradient list scene's data store through one settable property.
 */
namespace SharedCode.UI.Scene.ListGradients
{
    public interface ListGradientsDataPassing
    {
        ListGradientsDataStore DataStore { get; set; }

    }
}
