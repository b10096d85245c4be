/*
 * Connects the role picker page to its interactor: the constructor takes the router from the
 * data-passing object and the interactor from its data store, wires them together and asks for the
 * title. The page binds to RoleDefinitionItems, which LoadRoles replaces with the interactor's
 * freshly built list. Row taps and cancel go through the two commands.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.RoleDefinitions
{
    /// <summary>
    /// Binding context of the role picker. The router carries the interactor as its data store.
    /// </summary>
    public class RoleDefinitionsPresenter : PresenterBase, RoleDefinitionsDisplayLogic
    {
        private ObservableCollection<RoleDefinitionsFields> _roleDefinitionItems = new ObservableCollection<RoleDefinitionsFields>();

        public RoleDefinitionsDataPassing DataPassing { get; set; }
        public RoleDefinitionsRoutingLogic Router { get; set; }
        public RoleDefinitionsBusinessLogic Interactor { get; set; }

        public RoleDefinitionsPresenter(RoleDefinitionsDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            Router = dataPassing as RoleDefinitionsRoutingLogic;
            // The data store must implement RoleDefinitionsBusinessLogic; otherwise Interactor is
            // null and the next line throws.
            Interactor = dataPassing.DataStore as RoleDefinitionsBusinessLogic;
            Interactor.Router = Router;
            Interactor.Presenter = this;
            // Runs after Presenter is assigned, because UpdateTitle reaches the page through it.
            Interactor.UpdateTitle();
        }

        public ObservableCollection<RoleDefinitionsFields> RoleDefinitionItems
        {
            get => _roleDefinitionItems;
            set
            {
                _roleDefinitionItems = value;
                OnPropertyChanged(nameof(RoleDefinitionItems));
            }
        }

        /// <summary>
        /// A new Command is built on every read. A parameter that is not a RoleDefinitionsFields
        /// passes a null name, which RoleSelected ignores.
        /// </summary>
        public Command RoleSelectedCommand => new Command(item => Interactor?.RoleSelected((item as RoleDefinitionsFields)?.RoleName));

        public Command CancelCommand => new Command(async () => await Interactor.CancelAsync());

        public async Task LoadRoles()
        {
            // Replacing the whole collection raises one change, so the list rebinds to the new
            // rows.
            RoleDefinitionItems = await Interactor.GetRolesList();
        }
    }
}
