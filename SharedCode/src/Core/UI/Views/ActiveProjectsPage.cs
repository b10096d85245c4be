/*
 * Builds a searchable project list page whose view model is created with the page itself and
 * becomes its binding context and title source. Layout tweaks depend on platform, and the
 * navigation bar takes theme colors once the page is placed inside a navigation page.
 */
using System;
using Core.UI.ViewModels;
using Core.Utility;
using Core.Utility.Localization;
using Core.Utility.Pages;
using Core.Utility.Popup;
using Xamarin.Forms;

namespace Core.UI.Views
{
    public partial class ActiveProjectsPage : ListViewPage
    {
        private ActiveProjectsViewModel vm { get; set; }

        public ActiveProjectsPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            // Created before Title and BindingContext, which both read from it.
            vm = new ActiveProjectsViewModel(this);
            Title = vm.HeaderText;
            BindingContext = vm;

            if (Device.RuntimePlatform == Device.Android)
            {
                SearchFor.HeightRequest = 45;
            }
            else
            {
                listActiveProjects.SeparatorVisibility = SeparatorVisibility.None;
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Other parent types are left uncolored.
            if (Parent is NavigationPage navigationPage)
            {
                navigationPage.BarBackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                navigationPage.BarTextColor = ThemeManager.Current.NavToolBarTextColor;
            }
        }

        /// <summary>
        /// Forwards the event to the view model's command, passing this page.
        /// </summary>
        void HideKeyboard(object sender, EventArgs args)
        {
            vm.HideKeyboard.Execute(this);
        }
    }
}
