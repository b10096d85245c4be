/*
 * Interactor contract for choosing a company. It fetches the company list as an observable
 * collection, records a selected entry and saves asynchronously, holding its router and presenter.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.CompanySelection
{
    public interface CompanySelectionBusinessLogic : IDetailInteractor
    {
        CompanySelectionRoutingLogic Router { get; set; }
        CompanySelectionDisplayLogic Presenter { get; set; }

        Task<ObservableCollection<CompanySelectionFields>> GetCompanyList ();

        Task SaveAsync ();

        void SelectedCompany (CompanySelectionFields selectedCompany);
    }
}
