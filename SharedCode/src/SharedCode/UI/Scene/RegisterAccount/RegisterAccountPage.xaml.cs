/*
 * Code-behind for an account registration form. The constructor links a router and a presenter,
 * building both the router and an interactor when none is passed in. It then binds the page to the
 * presenter and fills the country autocomplete from the interactor's country code keys. While the
 * page is shown, it watches the presenter's fields and rebuilds the NextEntryBehavior links
 * between entries when the new-user fields toggle. Focus-loss handlers ask the interactor to check
 * email, company and username, and other handlers scroll a chosen control into view on the main
 * thread.
 */
using Core.UI.Scene.RegisterAccount;
using Core.Utility.Behavior;
using System;
using System.Linq;
using System.ComponentModel;
using Core.Utility.Pages;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SharedCode.UI.Scene.RegisterAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterAccountPage : ModalContentPage
    {
        /// <summary>
        /// Set as the BindingContext; every handler reaches the interactor, the form and the fields
        /// through it.
        /// </summary>
        RegisterAccountPresenter Presenter;
        /// <summary>
        /// Kept in a field so the same delegate instance is added in OnAppearing and removed in
        /// OnDisappearing; a new lambda at removal would not match.
        /// </summary>
        PropertyChangedEventHandler PropertyChangedHandler;

        public RegisterAccountPage(RegisterAccountDataPassing dataPassing) : base(false)
        {
            InitializeComponent();

            if (dataPassing != null)
            {
                // A supplied object that is not a RegisterAccountRouter is not pointed at this
                // page, but it still goes to the presenter.
                var router = dataPassing as RegisterAccountRouter;
                if (router != null)
                {
                    router.ScenePage = this;
                }
            }
            else
            {
                // Null input gets a router aimed at this page, with a fresh interactor as its data
                // store.
                dataPassing = new RegisterAccountRouter
                {
                    ScenePage = this,
                    DataStore = new RegisterAccountInteractor()
                };
            }

            Presenter = new RegisterAccountPresenter(dataPassing);

            On<iOS>().SetUseSafeArea(true);

            BindingContext = Presenter;
            // Reacts only to IsNewUserFieldsVisible; every other property change is ignored.
            PropertyChangedHandler = (sender, e) =>
            {
                if (e.PropertyName.Equals("IsNewUserFieldsVisible"))
                {
                    UpdateEntryBehavior();
                }
            };

            // Only the dictionary keys are offered, in the dictionary's enumeration order.
            CountryAutocomplete.DataSource = Presenter.Interactor.CountryCodes.Keys.ToList();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Presenter != null)
            {
                // Paired with the removal in OnDisappearing, so repeated appear and disappear
                // cycles never stack handlers.
                Presenter.Fields.PropertyChanged += PropertyChangedHandler;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Presenter != null)
            {
                Presenter.Fields.PropertyChanged -= PropertyChangedHandler;
            }
        }

        /// <summary>
        /// Matching uses object identity, not text. The caller must pass the very string instance
        /// held by the form, and a value that matches no field scrolls nothing.
        /// </summary>
        public void ScrollToInvalidField(string invalidData)
        {
            var form = Presenter.AccountForm;

            if (ReferenceEquals(invalidData, form.Email))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    RegisterAccountScrollView.ScrollToAsync(Email, ScrollToPosition.MakeVisible, true);
                });
            }
            else if (ReferenceEquals(invalidData, form.Country))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    RegisterAccountScrollView.ScrollToAsync(CountryTextInput, ScrollToPosition.MakeVisible, true);
                });
            }
            else if (ReferenceEquals(invalidData, form.Company))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    RegisterAccountScrollView.ScrollToAsync(Company, ScrollToPosition.MakeVisible, true);
                });
            }
            else if (ReferenceEquals(invalidData, form.Username))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    RegisterAccountScrollView.ScrollToAsync(Username, ScrollToPosition.MakeVisible, true);
                });
            }
            else if (ReferenceEquals(invalidData, form.Password1) || ReferenceEquals(invalidData, form.Password2))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    RegisterAccountScrollView.ScrollToAsync(Password1, ScrollToPosition.MakeVisible, true);
                });
            }
        }

        void Password2_OnCompleted(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                RegisterAccountScrollView.ScrollToAsync(TermAndConditionCheckbox, ScrollToPosition.MakeVisible, true);
            });
        }

        void OnOwnerCheckboxStateChanged(object sender, StateChangedEventArgs e)
        {
            // IsChecked is nullable, and only an explicit true scrolls to Email.
            if (e.IsChecked != null && e.IsChecked.Value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    RegisterAccountScrollView.ScrollToAsync(Email, ScrollToPosition.MakeVisible, true);
                });

            }
        }

        /// <summary>
        /// Runs when the entry loses focus; no value is passed, so the interactor works from its
        /// own state.
        /// </summary>
        void CheckEmailAlreadyExist(object sender, FocusEventArgs e)
        {
            Presenter.Interactor.CheckEmailAlreadyExist();
        }

        void CheckCompanyAlreadyExist(object sender, FocusEventArgs e)
        {
            Presenter.Interactor.CheckCompanyAlreadyExist();
        }

        void CheckUsernameAlreadyExist(object sender, FocusEventArgs e)
        {
            Presenter.Interactor.CheckUsernameAlreadyExist();
        }

        public void UpdateEntryBehavior()
        {
            // Cleared first so each toggle replaces the previous links instead of adding more.
            CompanyId.Behaviors.Clear();
            Phone.Behaviors.Clear();
            Password1.Behaviors.Clear();

            // When visible, CompanyId leads to FirstName, Phone to Username and Password1 to
            // Password2. Otherwise CompanyId leads to Phone, Phone to Password1, and Password1
            // gets no link.
            if (Presenter.Fields.IsNewUserFieldsVisible)
            {
                CompanyId.Behaviors.Add(new NextEntryBehavior { NextEntry = FirstName });
                Phone.Behaviors.Add(new NextEntryBehavior { NextEntry = Username });
                Password1.Behaviors.Add(new NextEntryBehavior { NextEntry = Password2 });
            }
            else
            {
                CompanyId.Behaviors.Add(new NextEntryBehavior { NextEntry = Phone });
                Phone.Behaviors.Add(new NextEntryBehavior { NextEntry = Password1 });
            }
        }
    }
}
