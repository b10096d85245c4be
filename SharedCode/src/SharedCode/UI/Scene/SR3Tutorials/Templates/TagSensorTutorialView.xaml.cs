/*
 * Code-behind for a Xamarin.Forms view whose layout comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.SR3Tutorials.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TagSensorTutorialView : ContentView
    {
        #region public Methods
        public TagSensorTutorialView()
        {
            // Builds the XAML-declared content, so the view stays empty without it.
            InitializeComponent();
        }
        #endregion
    }
}
