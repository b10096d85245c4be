/*
 * Presents the list of companies the user can switch to. The constructor takes the router and
 * interactor from the data passing and gives the interactor back references to both. It sets a
 * default title, then lets the interactor update the title, subtitle and button. LoadCompanies
 * fills the list, shows it only when it has entries, and pre-selects the signed-in account's
 * company. A tap marks the company as selected and hands it to the interactor.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.Utility.Services;
using SharedCode.UI.Models;
using Core.Utility;

namespace SharedCode.UI.Scene.CompanySelection
{
    /// <summary>
    /// Presenter for the company list. The router is the data passing, and its data store must be
    /// the interactor.
    /// </summary>
    public class CompanySelectionPresenter : PresenterBase, CompanySelectionDisplayLogic
    {
        private ObservableCollection<CompanySelectionFields> _companySelectionItems = new ObservableCollection<CompanySelectionFields>();
        private CompanySelectionFields _selectedItem;
        private bool _isListVisible;

        public CompanySelectionDataPassing DataPassing { get; set; }
        public CompanySelectionRoutingLogic Router { get; set; }
        public CompanySelectionBusinessLogic Interactor { get; set; }

        public CompanySelectionPresenter(CompanySelectionDataPassing dataPassing)
        {
            DataPassing = dataPassing;
            // Both casts use "as". A non-router data passing leaves Router null, so RouteBack does
            // nothing. A data store that is not the business logic makes the next line throw.
            Router = DataPassing as CompanySelectionRoutingLogic;
            Interactor = DataPassing.DataStore as CompanySelectionBusinessLogic;
            // The links are set before the Update calls, because the interactor reports back
            // through Presenter.
            Interactor.Router = Router;
            Interactor.Presenter = this;

            // This is a default. Interactor.UpdateTitle runs afterwards and may replace it.
            DisplayTitle(StringService.GetLocalizedString("all_company"));
            Interactor.UpdateTitle();
            Interactor.UpdateSubtitle();
            Interactor.UpdateBottomButton();
        }

        public ObservableCollection<CompanySelectionFields> CompanySelectionItems
        {
            get => _companySelectionItems;
            set
            {
                _companySelectionItems = value;
                OnPropertyChanged(nameof(CompanySelectionItems));
            }
        }

        /// <summary>
        /// The company shown as selected; it starts at the current company.
        /// </summary>
        public CompanySelectionFields SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public bool IsListVisible
        {
            get => _isListVisible;
            set => SetProperty(ref _isListVisible, value);
        }

        public async Task LoadCompanies()
        {
            // The whole collection is replaced, and the setter raises change so the list rebinds.
            CompanySelectionItems = await Interactor.GetCompanyList();
            // With no companies the list is hidden.
            IsListVisible = CompanySelectionItems.Count > 0;
            SelectedItem = PreSelectCurrentCompany();
        }

        public CompanySelectionFields PreSelectCurrentCompany()
        {
            // Items are matched by CompanyUUID against the signed-in account. The result is null
            // when no item matches.
            return CompanySelectionItems?.FirstOrDefault(c => c.CompanyUUID == Account.Current?.CompanyUUID);
        }

        /// <summary>
        /// A tap on a company switches to it; the interactor ignores the company already active.
        /// </summary>
        public void CompanyTapped(CompanySelectionFields company)
        {
            // A null tap is ignored, so neither the selection nor the interactor changes.
            if (company == null)
            {
                return;
            }

            // The selection is shown before the interactor acts on it.
            SelectedItem = company;
            Interactor.SelectedCompany(company);
        }

        public void RouteBack()
        {
            Router?.RouteBack();
        }
    }
}
