/*
 * Loads the page layout, then builds a view model from the given link string and sets it as the
 * binding context, so XAML bindings resolve against it.
 */
using System;
using Core.UI.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginWebLinks : ContentPage
    {
        public LoginWebLinksViewModel viewModel { get; set; }

        public LoginWebLinks(String link)
        {
            InitializeComponent();
            viewModel = new LoginWebLinksViewModel(link);


            BindingContext = viewModel;
        }
    }
}
