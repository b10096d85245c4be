/*
 * Declares the role definitions presenter's observable collection of role fields.
 */
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.RoleDefinitions
{
    public interface RoleDefinitionsDisplayLogic : IPresenter
    {
        System.Collections.ObjectModel.ObservableCollection<RoleDefinitionsFields> RoleDefinitionItems { get; set; }
    }
}
