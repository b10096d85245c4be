/*
 * Holds the enum that says whether the splash screen opens at app launch or during a transition.
 */
namespace SharedCode.UI.Scene.SplashScreen
{
    public class SplashScreenModel
    {
        public SplashScreenModel()
        {
        }
        public enum SplashScreenOpenType
        {
            Launching = 0,
            Transition = 1
        }
    }
}
