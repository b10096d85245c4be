/*
 * Exposes the company selection data store so it can be read or replaced.
 */
namespace SharedCode.UI.Scene.CompanySelection
{
    public interface CompanySelectionDataPassing
    {
        CompanySelectionDataStore DataStore { get; set; }
    }
}
