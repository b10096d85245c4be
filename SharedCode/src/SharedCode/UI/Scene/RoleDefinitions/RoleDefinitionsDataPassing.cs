/*
 * Gives access to the role definitions scene's data store through one settable property.
 */
namespace SharedCode.UI.Scene.RoleDefinitions
{
    public interface RoleDefinitionsDataPassing
    {
        RoleDefinitionsDataStore DataStore { get; set; } 
    }
}
