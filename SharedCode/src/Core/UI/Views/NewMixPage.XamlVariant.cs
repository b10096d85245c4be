/*
 * Code-behind for a modal page that creates a new mix. The constructor builds the view model and
 * wires the Done button, and the XAML event handlers pass each sender on to view-model commands.
 */
using System;
using Core.Authentication.Repositories;
using Core.BLE.Repositories;
using Core.DAL.SmartRock.Schemas;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Navigation;
using Core.Utility.Pages;
using Core.UI.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Realms;

namespace Core.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewMixPage : ModalContentPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public NewMixPage()
        {
			InitializeComponent();
           
            // The page's own Navigation is given to the view model before any handler can run.
            vm = new NewMixViewModel
            {
                Navigation = Navigation,

            };

            btnDone.Clicked += async (sender, args) =>
            {
                vm.FocusCurrentEntry(true);

                bool validInputs = await vm.ValidateMaturityMethodInputs();

                // Failed validation returns early, so nothing is saved and the modal stays open.
                if (!validInputs)
                    return;

                // The boolean that saving returns is passed straight to PopModalAsync.
                bool refreshData = await vm.SaveAndClose(TypeName);
                await Navigation.PopModalAsync(refreshData);
            };
        }

        void MaturityMethodChanged(object sender, EventArgs e)
        {
            vm.MaturityMethodChanged.Execute(sender);
        }
        void MaturityCalculationMethodChanged(object sender, EventArgs e)
        {
            vm.MaturityCalculationMethodChanged.Execute(sender);
        }

        /// <summary>
        /// This overload is chosen by its FocusEventArgs signature and calls the display method,
        /// not the changed command.
        /// </summary>
        void MaturityCalculationMethodChanged(object sender, FocusEventArgs e)
        {
            vm.MaturityCalculationMethodDisplayCommand(sender);
        }

        void PickedIndexChanged(object sender, FocusEventArgs e)
        {
            vm.MaturityCalculationMethodPickedCommand(sender);
        }
    }
}
