using System.Linq;
using Core.UI.Scene.ListProjects;
using SharedCode.UI.Scene.DisplayGradientGraph;
using SharedCode.UI.Scene.ListSensors;
using SharedCode.UI.Scene.ListThresholds;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.NewGradient
{
    /// <summary>
    /// Routing logic of the gradient form; it also carries the interactor to the presenter.
    /// </summary>
    public class NewGradientRouter : NewGradientRoutingLogic, NewGradientDataPassing
    {
        public NewGradientRouter()
        {
        }

        public NewGradientDataStore DataStore { get; set; }
        public NewGradientPage ScenePage { get; set; }

        public void RouteBack()
        {
            ScenePage.Navigation.PopAsync();
        }

        /// <summary>
        /// Project, section and sensor selection; the sensor list comes back to a new form.
        /// </summary>
        public void RouteToProjectsForSelection(ListProjectsDataStore nextDataStore)
        {
            var page = new ListProjectsPage(new ListProjectsRouter
            {
                DataStore = nextDataStore
            });
            ScenePage.Navigation.PushAsync(page, true);
        }

        public void RouteToThresholdList(ListThresholdsDataStore nextDataStore)
        {
            var page = new ListThresholdsPage(new ListThresholdsRouter
            {
                DataStore = nextDataStore
            });
            ScenePage.Navigation.PushAsync(page, true);
        }

        /// <summary>
        /// Shows the saved gradient's graph in place of this form; a graph page that opened the
        /// form for editing is replaced as well, so back does not show the old graph.
        /// </summary>
        public void RouteToGradientGraphPage(DisplayGradientGraphDataStore displayGradientGraphDataStore)
        {
            var navigation = ScenePage.Navigation;
            var graphPage = new DisplayGradientGraphPage(new DisplayGradientGraphRouter
            {
                DataStore = displayGradientGraphDataStore
            });

            var stack = navigation.NavigationStack.ToList();
            var index = stack.IndexOf(ScenePage);
            var previous = index > 0 ? stack[index - 1] : null;

            navigation.PushAsync(graphPage, true);
            // This page is removed last: once removed, its Navigation no longer reaches the stack.
            if (previous is DisplayGradientGraphPage && previous != stack[0])
            {
                navigation.RemovePage(previous);
            }
            navigation.RemovePage(ScenePage);
        }

        /// <summary>
        /// Back to the sensor list under this form, where the sensors were picked.
        /// </summary>
        public void RouteToSensorListPage()
        {
            var stack = ScenePage.Navigation.NavigationStack.ToList();
            var index = stack.IndexOf(ScenePage);
            if (index > 0 && stack[index - 1] is ListSensorsPage)
            {
                ScenePage.Navigation.PopAsync();
            }
        }
    }
}
