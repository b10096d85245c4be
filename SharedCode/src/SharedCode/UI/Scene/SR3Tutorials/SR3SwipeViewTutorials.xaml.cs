/*
 * Builds a Xamarin.Forms tutorial page from one of three data-passing objects. Each overload first
 * runs the parameterless constructor for layout and the iOS safe area, then points its router's
 * ScenePage at this page, and finally makes a new TutorialsPresenter the binding context. A
 * hosting NavigationPage gets its bar colors from the current theme.
 */
using Core.Utility;
using SharedCode.UI.Scene.SR3Tutorials.Routers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace SharedCode.UI.Scene.SR3Tutorials
{
    public partial class SR3SwipeViewTutorials : ContentPage
    {
        public Core.UI.Scene.SR3Tutorials.TutorialsPresenter Presenter { get; private set; }

        public SR3SwipeViewTutorials()
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The pattern test is false when Parent is null, as after removal, or a non-navigation
            // container, so the bar is left alone.
            if (Parent is NavigationPage)
            {
                var navigationPage = (NavigationPage)Parent;
                navigationPage.BarBackgroundColor = Core.Utility.ThemeManager.Current.LannelorBackgroundColor;
                navigationPage.BarTextColor = Core.Utility.ThemeManager.Current.NavToolBarTextColor;
            }
        }

        public SR3SwipeViewTutorials(Routers.TagSensorTutorialDataPassing dataPassing)
            :this()
        {
            // A non-null argument must be a TagSensorTutorialRouter; otherwise the as-cast yields
            // null and the assignment throws.
            if (dataPassing != null)
                (dataPassing as TagSensorTutorialRouter).ScenePage = this;

            // The presenter is still created when dataPassing is null, receiving null.
            Presenter = new Core.UI.Scene.SR3Tutorials.TutorialsPresenter(dataPassing);
            BindingContext = Presenter;
        }

        public SR3SwipeViewTutorials(Core.UI.Scene.SR3Tutorials.NewSensorTutorialsDataPassing dataPassing)
            : this()
        {
            if (dataPassing != null)
                (dataPassing as Core.UI.Scene.SR3Tutorials.NewSensorTutorialsRouter).ScenePage = this;

            Presenter = new Core.UI.Scene.SR3Tutorials.TutorialsPresenter(dataPassing);
            BindingContext = Presenter;
        }

        public SR3SwipeViewTutorials(Routers.SR3MarketingDataPassing dataPassing)
            : this()
        {
            if (dataPassing != null)
                (dataPassing as SR3MarketingRouter).ScenePage = this;

            Presenter = new Core.UI.Scene.SR3Tutorials.TutorialsPresenter(dataPassing);
            BindingContext = Presenter;
        }
    }
}
