/*
 * Builds the about screen from compiled XAML, then wires a router holding this page and an
 * interactor into a presenter that becomes the page's binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.About
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutPage : ContentPage
	{
		private Core.UI.Scene.About.AboutPagePresenter Presenter;
		public AboutPage()
		{
			InitializeComponent();

			Core.UI.Scene.About.AboutPageDataPassing dataPassing = null;

			if (dataPassing != null)
			{
				if (dataPassing is Core.UI.Scene.About.AboutPageRouter router)
				{
					router.ScenePage = this;
				}
			}
			else
			{
				dataPassing = new Core.UI.Scene.About.AboutPageRouter { ScenePage = this, DataStore = new Core.UI.Scene.About.AboutPageInteractor() };
			}

			Presenter = new Core.UI.Scene.About.AboutPagePresenter(dataPassing);
			// Bindings declared in the XAML resolve against this presenter once it is assigned.
			BindingContext = Presenter;
		}
	}
}
