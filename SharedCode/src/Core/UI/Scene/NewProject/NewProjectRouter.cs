using Core.UI.Scene.ListSections;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.Scene.ProjectLocation;
using Xamarin.Forms;
using ListSectionsPage = SharedCode.UI.Scene.ListSections.ListSectionsPage;
using MainPage = Core.UI.Views.MainPage;

namespace Core.UI.Scene.NewProject
{
    /// <summary>
    /// Navigation out of the project form. The form is shown modally in its own navigation page;
    /// the map page is pushed inside it.
    /// </summary>
    public class NewProjectRouter : NewProjectRoutingLogic, NewProjectDataPassing
    {
        public NewProjectDataStore DataStore { get; set; }
        public NewProjectPage ScenePage { get; set; }

        public void RouteBack()
        {
            ScenePage?.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Closes the form and opens the sections of the new project on the projects list.
        /// </summary>
        public async void RouteToListSections(ListSectionsInteractor nextDataStore)
        {
            await ScenePage.Navigation.PopModalAsync();
            var page = new ListSectionsPage(new ListSectionsRouter
            {
                DataStore = nextDataStore
            });
            var navigation = (MainPage.mainPage?.Detail as NavigationPage)?.Navigation ?? ScenePage.Navigation;
            await navigation.PushAsync(page, true);
        }

        public void RouteToRequestAccess(EditProfileDataStore nextDataStore)
        {
            var page = new EditProfilePage(new EditProfileRouter
            {
                DataStore = nextDataStore
            });
            ScenePage.Navigation.PushAsync(page, true);
        }

        public void RouteToProjectLocationPage(ProjectLocationDataStore nextDataStore)
        {
            var router = new ProjectLocationRouter
            {
                DataStore = nextDataStore
            };
            var page = new ProjectLocationPage(router);
            ScenePage.Navigation.PushAsync(page, true);
        }
    }
}
