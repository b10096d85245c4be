/*
 * Holds only the NavigatedFrom name of the screen company selection came from.
 */
namespace SharedCode.UI.Scene.CompanySelection
{
    public interface CompanySelectionDataStore 
    {
        string NavigatedFrom { get; set; }
    }
}
