/*
 * Declares an empty filter model class that has only a parameterless constructor and no state.
 */
namespace SmartRock.Scene.ListSRMixesFilter
{
    public class ListSRMixesFilterModel
    {
        public ListSRMixesFilterModel()
        {
        }
    }
}
