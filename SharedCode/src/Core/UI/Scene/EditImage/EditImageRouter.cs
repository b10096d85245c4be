namespace Core.UI.Scene.EditImage
{
    /// <summary>
    /// Navigation of the photo viewer, which is pushed on the form that opened it.
    /// </summary>
    public class EditImageRouter : EditImageRoutingLogic
    {
        public EditImageDataStore DataStore { get; set; }
        public EditImagePage ScenePage { get; set; }

        public void RouteBack()
        {
            ScenePage?.Navigation.PopAsync();
        }
    }
}
