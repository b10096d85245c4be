/*
 * Declares the role definitions logic: an asynchronous cancel, an awaitable observable collection
 * of role fields, recording a selected role by name, and reading the preselected role as a string.
 */
using System.Threading.Tasks;
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.RoleDefinitions
{
    public interface RoleDefinitionsBusinessLogic : IDetailInteractor
    {
        RoleDefinitionsDisplayLogic Presenter { get; set; }
        RoleDefinitionsRoutingLogic Router { get; set; }
        Task CancelAsync();
        Task<System.Collections.ObjectModel.ObservableCollection<RoleDefinitionsFields>> GetRolesList();
        void RoleSelected(string selectedRoleName);
        string RolePreSelected();
    }
}
