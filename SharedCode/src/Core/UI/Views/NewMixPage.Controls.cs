using Core.DAL.DBModel;
using Core.UI.ViewModels;
using Core.Utility.Custom;
using Xamarin.Forms;

namespace Core.UI.Views
{
    /// <summary>
    /// The controls that NewMixPage builds in code, and the view model it edits: the mix passed
    /// by the "NewMaturityCalibration" route, or a new mix when the route passes none.
    /// </summary>
    public partial class NewMixPage
    {
        #region Controls
        Label lblmixIdTitle;
        Entry entrymixName;
        Label MaturityMethodSelectionTitle;
        Picker maturitymethodpicker;
        StackLayout layoutTTF;
        Label lblDatumTempTitle;
        ExtendedEntry entryDatumTemperature;
        Grid layoutEA;
        Label lblTTitle;
        Label lblSubScriptTitle;
        Label lblTUnits;
        Label lblQTitle;
        ExtendedEntry entryT;
        ExtendedEntry entryQ;
        Picker maturitycalculationmethodpicker;
        Grid Option2Layout;
        Label option1equationS;
        Label lblSubScriptEquationTitle;
        ExtendedEntry entryA;
        ExtendedEntry entryB;
        Label newmixoptionalsettingstitle;
        BoxView OptionalSettingsBorder;
        Label lblProducerTitle;
        Entry entryProducerName;
        Label lblPlantTitle;
        Entry entryPlantName;
        Label lblCountryTitle;
        Entry entryCountryName;
        Label lblStateTitle;
        Entry entryStateName;
        Label lblCityTitle;
        Entry entryCityName;
        Label lblCommentsTitle;
        Entry entryCommentsName;
        ExtendedButton btnDone;
        #endregion

        public NewMixViewModel ViewModel => BindingContext as NewMixViewModel;

        public NewMixPage(ConcreteMix mix) : this()
        {
            BindingContext = new NewMixViewModel(mix, this);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Opened without a mix: the form creates one.
            if (BindingContext == null)
            {
                BindingContext = new NewMixViewModel(null, this);
            }
        }

        /// <summary>
        /// Leaving goes through the view model, which asks about unsaved changes.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (ViewModel == null)
            {
                return base.OnBackButtonPressed();
            }
            ViewModel.BackButtonPressed(this);
            return true;
        }
    }
}
