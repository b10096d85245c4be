using System.Linq;
using SharedCode.UI.Scene.ScanQRCode;
using Xamarin.Forms;

namespace Core.UI.Scene.SR3Tutorials
{
    /// <summary>
    /// Navigation of the add-sensor tutorial: after it, the sensor's QR code is scanned.
    /// </summary>
    public class NewSensorTutorialsRouter : NewSensorTutorialsRoutingLogic, NewSensorTutorialsDataPassing
    {
        public TutorialsDataStore DataStore { get; set; }
        public Page ScenePage { get; set; }

        public void RouteBack()
        {
            ScenePage?.Navigation.PopAsync();
        }

        /// <summary>
        /// Replaces the tutorial with the QR scan page of the same section.
        /// </summary>
        public void RouteToNextPage()
        {
            var page = new ScanQRCodePage(new ScanQRCodeRouter
            {
                DataStore = new ScanQRCodeInteractor
                {
                    section = DataStore?.Section,
                    IsBoosterDetected = false
                }
            });
            var navigation = ScenePage.Navigation;
            var tutorialPage = ScenePage;
            navigation.PushAsync(page, true);
            if (navigation.NavigationStack.Contains(tutorialPage))
            {
                navigation.RemovePage(tutorialPage);
            }
        }
    }
}
