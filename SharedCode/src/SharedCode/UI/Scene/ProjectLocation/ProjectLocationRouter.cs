/*
 * Navigates away from the location screen: it either pops the page, or pushes a fresh new-project
 * page built around the given data store and drops the stack's two bottom pages.
 */
using Core.UI.Scene.NewProject;

namespace SharedCode.UI.Scene.ProjectLocation
{
    public class ProjectLocationRouter : ProjectLocationRoutingLogic, Models.IRouter, ProjectLocationDataPassing
    {
        public ProjectLocationDataStore DataStore { get; set; }
        public Xamarin.Forms.Page ScenePage { get; set; }

        public void RouteBackToNewProjectPage(NewProjectDataStore nextDataStore)
        {
            var newRouter = new NewProjectRouter()
            {
                DataStore = nextDataStore,
            };

            NewProjectPage nextPage = new NewProjectPage(newRouter);
            ScenePage.Navigation.PushAsync(nextPage);
            // Index 0 is used twice because removing the bottom page shifts the next one down.
            ScenePage.Navigation.RemovePage(ScenePage.Navigation.NavigationStack[0]);
            ScenePage.Navigation.RemovePage(ScenePage.Navigation.NavigationStack[0]);
        }
        public void RouteBack()
        {
            ScenePage.Navigation.PopAsync();
        }

    }

}
