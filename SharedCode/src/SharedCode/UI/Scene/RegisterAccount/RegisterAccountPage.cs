/*
 * Builds a registration form's page at runtime from its XAML markup and then binds each named
 * control in that markup to a field of the page. The XAML is loaded into the page first, and only
 * after that are controls looked up by name, because the names exist only once the markup is
 * loaded. The fields cover Syncfusion input layouts paired with their entries, two checkboxes, a
 * country autocomplete and the scroll view.
 */
namespace SharedCode.UI.Scene.RegisterAccount
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

    public partial class RegisterAccountPage : global::Core.Utility.Pages.ModalContentPage
    {
        private void __InitComponentRuntime()
        {
            // Parses the XAML linked to this type and fills the page with its controls, which
            // registers the names searched for below.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(RegisterAccountPage));
            // Every lookup must match a name and control type in the XAML, or the field ends up
            // holding nothing usable.
            RegisterAccountScrollView = this.FindByName<Xamarin.Forms.ScrollView>("RegisterAccountScrollView");
            OwnerCheckbox = this.FindByName<Syncfusion.XForms.Buttons.SfCheckBox>("OwnerCheckbox");
            EmailTextInput = this.FindByName<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>("EmailTextInput");
            Email = this.FindByName<Xamarin.Forms.Entry>("Email");
            CompanyTextInput = this.FindByName<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>("CompanyTextInput");
            Company = this.FindByName<Xamarin.Forms.Entry>("Company");
            CountryTextInput = this.FindByName<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>("CountryTextInput");
            CountryAutocomplete = this.FindByName<Syncfusion.SfAutoComplete.XForms.SfAutoComplete>("CountryAutocomplete");
            CompanyIdTextInput = this.FindByName<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>("CompanyIdTextInput");
            CompanyId = this.FindByName<Xamarin.Forms.Entry>("CompanyId");
            FirstNameTextInput = this.FindByName<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>("FirstNameTextInput");
            FirstName = this.FindByName<Xamarin.Forms.Entry>("FirstName");
            LastNameTextInput = this.FindByName<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>("LastNameTextInput");
            LastName = this.FindByName<Xamarin.Forms.Entry>("LastName");
            PhoneTextInput = this.FindByName<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>("PhoneTextInput");
            // Unlike the other text fields, the phone entry is a custom ExtendedEntry, so the
            // markup must declare that same type.
            Phone = this.FindByName<Core.Utility.Custom.ExtendedEntry>("Phone");
            UsernameTextInput = this.FindByName<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>("UsernameTextInput");
            Username = this.FindByName<Xamarin.Forms.Entry>("Username");
            Password1TextInput = this.FindByName<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>("Password1TextInput");
            Password1 = this.FindByName<Xamarin.Forms.Entry>("Password1");
            Password2TextInput = this.FindByName<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>("Password2TextInput");
            Password2 = this.FindByName<Xamarin.Forms.Entry>("Password2");
            TermAndConditionCheckbox = this.FindByName<Syncfusion.XForms.Buttons.SfCheckBox>("TermAndConditionCheckbox");
        }
    }
}
