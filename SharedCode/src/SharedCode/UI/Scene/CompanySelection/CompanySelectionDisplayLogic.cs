/*
 * Presenter contract for company selection: the observable item list, awaitable loading, and a
 * call returning the entry to preselect for the current company.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SharedCode.UI.Models;


namespace SharedCode.UI.Scene.CompanySelection
{
    public interface CompanySelectionDisplayLogic : IPresenter
    {
        ObservableCollection<CompanySelectionFields> CompanySelectionItems { get; set; }

        Task LoadCompanies ();

        CompanySelectionFields PreSelectCurrentCompany ();
    }
}
