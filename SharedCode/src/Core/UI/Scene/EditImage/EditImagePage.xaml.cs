/*
 * Hosts the image-editing scene: the data-store constructor builds a router that points back at
 * this page, wraps it in a presenter, and makes that presenter the binding context. Accounts with
 * edit rights get a toolbar command, and back presses go to the presenter.
 */
using Core.Authentication.Model;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Core.UI.Scene.EditImage
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditImagePage
	{
        /// <summary>
        /// Only the data-store constructor sets this, and both the toolbar command and the back
        /// handler use it.
        /// </summary>
        public EditImagePresenter ContextPresenter { get;set; }

		public EditImagePage ()
		{
			InitializeComponent ();
            On<iOS>().SetUseSafeArea(true);

            // Checked once at construction, so a later change in rights does not add or remove the
            // item.
            if (Account.Current.EditGranted)
			{
				ToolbarItems.Add(new ToolbarItem
				{
					Icon = "horizontal_dots_menu_white",
					Command = new Command(() => ContextPresenter.Interactor.SetPhoto()),
					Order = ToolbarItemOrder.Primary
				});
			}
        }


        public EditImagePage(string imageLink, byte[] imageBytes) : this()
		{
        }

        public EditImagePage(EditImageDataStore editImageDataStore) : this()
        {
			EditImageRouter editImageRouter =
				new EditImageRouter { ScenePage = this, DataStore = editImageDataStore };

			ContextPresenter = new EditImagePresenter(editImageRouter);

            BindingContext = ContextPresenter;
        }

        protected override bool OnBackButtonPressed()
        {
            ContextPresenter.BackButtonPressed();
            // Returning true handles the back press here, so the presenter decides the navigation.
            return true;
        }
	}
}
