/*
 * Data a section list opens with: its Project, open mode, NavigatedFrom screen name and gradient.
 */
using Core.DAL.DBModel;
using SharedCode.UI.Models;

namespace Core.UI.Scene.ListSections
{
    public interface ListSectionsDataStore
    {
        Project Project { get; set; }
        OpenType OpenFor { get; set; }
        string NavigatedFrom { get; set; }
        Gradient Gradient { get; set; }

    }
}
