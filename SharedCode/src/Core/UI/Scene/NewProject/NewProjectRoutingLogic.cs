/*
 * Navigation from the project form: to the section list, which takes a ListSectionsInteractor as
 * its data store argument, to an access request, or to the project location page with its data
 * store.
 */
using Core.UI.Scene.EditImage;
using Core.UI.Scene.ListSections;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.Scene.ProjectLocation;

namespace Core.UI.Scene.NewProject
{
    public interface NewProjectRoutingLogic : IRouter
    {
        void RouteToListSections (ListSectionsInteractor nextDataStore);
        void RouteToRequestAccess(EditProfileDataStore nextDataStore);

        void RouteToProjectLocationPage(ProjectLocationDataStore nextDataStore);
    }
}
