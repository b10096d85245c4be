/*
 * Code-behind for the invite-user screen, which hands each UI event to an InviteUserPresenter that
 * also serves as the binding context. Role loading, email checks, role picking and project
 * selection all run through the presenter or its Interactor. Form watching starts when the page
 * appears and stops when it disappears.
 */
using Syncfusion.XForms.Buttons;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using iOSSpecific = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SharedCode.UI.Scene.InviteUser
{
    public partial class InviteUserPage : Core.Utility.Pages.ListViewPage
    {
        private InviteUserDataPassing _inviteUserDataPasing;
        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedHandler;

        public InviteUserPresenter Presenter { get; private set; }

        public InviteUserPage(InviteUserDataPassing inviteUserDataPasing)
        {
            InitializeComponent();
			// The argument must be an InviteUserRouter, because the constructor casts it and
			// assigns this page as its ScenePage before the presenter is built.
			_inviteUserDataPasing = inviteUserDataPasing;
            (inviteUserDataPasing as InviteUserRouter).ScenePage = this;
            Presenter = new InviteUserPresenter(inviteUserDataPasing);
            BindingContext = Presenter;
            iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
        void CheckExistingEmail(object sender, FocusEventArgs e)
        {
            Presenter?.CheckForExistingEmail();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true suppresses the default back navigation, so leaving the page is
            // handled by the presenter's CancelCommand.
            Presenter.CancelCommand.Execute(this);


            return true;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Roles are loaded and the email entry focused only while the role layout is hidden;
            // the one-millisecond delay yields once before focusing.
            if (!layoutRole.IsVisible)
            {
                await Presenter.LoadRoles();
                await Task.Delay(1);
                entryInviteUserEmail.Focus();
            }
            if (!string.IsNullOrEmpty(this.roleLabel.Text))
            {
                Presenter?.FormatHintText();
            }
            if (Presenter != null)
            {
                Presenter.PropertyChanged += PropertyChangedHandler; 
            }
            // Paired with UnWatchFormUpdate in OnDisappearing, so form updates are watched only
            // while the page is shown.
            Presenter.Interactor?.WatchFormUpdate();
            Presenter.SetSelectedProjectsLabel();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (Presenter != null)
            {
				Presenter.PropertyChanged -= PropertyChangedHandler;
        	}
            Presenter.Interactor?.UnWatchFormUpdate();
        }

        void RoleDefinitions_OnClicked(object sender, EventArgs e)
        {
          Presenter.Interactor?.PickRole();
        }

        void AllProjects_OnStateChanged(object sender, StateChangedEventArgs e)
        {
            // IsChecked is nullable; only a checked state clears the project selection, and
            // unchecked or null states do nothing.
            if (e.IsChecked.HasValue)
            {
                if (e.IsChecked.Value)
                {
                    Presenter.SelectProjectClearSetLabel();
                }
            }
        }

	}
}
