/*
 * Builds a modal feedback page inside a router-based scene. It reuses or creates the data-passing
 * router, gives it to a presenter that becomes the binding context, and focuses the feedback entry
 * whenever the page appears.
 */
using Core.UI.Scene.FeedbackForm;
using Core.Utility.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.PlatformConfiguration;

namespace SharedCode.UI.Scene.FeedbackForm
{
	public partial class FeedbackFormPage : ModalContentPage
	{
		private FeedbackFormPresenter Presenter;
		
		public FeedbackFormPage(FeedbackFormDataPassing dataPassing) : base(false)
		{
			InitializeComponent();
			//pass here the dataPassing route object by object creation or as injection
			if (dataPassing != null)
			{
				// Only a FeedbackFormRouter gets a reference back to this page; any other object
				// is passed to the presenter unchanged.
				if (dataPassing is FeedbackFormRouter scenePage)
				{
					scenePage.ScenePage = this;
				}
			}
			else
			{
				// A null argument gets a new router that points at this page and has a new
				// interactor as its data store.
				dataPassing = new FeedbackFormRouter
				{ScenePage = this, DataStore = new FeedbackFormInteractor()};
			}

			this.Presenter = new FeedbackFormPresenter(dataPassing);
			BindingContext = Presenter;
			this.On<iOS>().SetUseSafeArea(true);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Runs on every appearance, not just the first.
			FeedbackFormEntry.Focus();
		}
	}
}
