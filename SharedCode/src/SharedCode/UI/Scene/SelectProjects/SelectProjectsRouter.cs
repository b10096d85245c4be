using Xamarin.Forms;

namespace SharedCode.UI.Scene.SelectProjects
{
    /// <summary>
    /// Routing logic of the project picker; it also carries the interactor to the presenter.
    /// </summary>
    public class SelectProjectsRouter : SelectProjectsRoutingLogic, SelectProjectsDataPassing
    {
        public SelectProjectsDataStore DataStore { get; set; }
        public Page ScenePage { get; set; }

        public void RouteBack()
        {
            ScenePage.Navigation.PopAsync();
        }
    }
}
