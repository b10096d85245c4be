using NewThresholdPage = SharedCode.UI.Scene.NewThreshold.NewThresholdPage;

namespace Core.UI.Scene.NewThreshold
{
    /// <summary>
    /// Navigation of the threshold form, which is shown modally.
    /// </summary>
    public class NewThresholdRouter : NewThresholdRoutingLogic, NewThresholdDataPassing
    {
        public NewThresholdDataStore DataStore { get; set; }
        public NewThresholdPage ScenePage { get; set; }

        /// <summary>
        /// Closes the modal form, or pops it when it was pushed inside a navigation stack.
        /// </summary>
        public void RouteBack()
        {
            if (ScenePage == null)
            {
                return;
            }
            if (ScenePage.Navigation.ModalStack.Count > 0)
            {
                ScenePage.Navigation.PopModalAsync();
            }
            else
            {
                ScenePage.Navigation.PopAsync();
            }
        }
    }
}
