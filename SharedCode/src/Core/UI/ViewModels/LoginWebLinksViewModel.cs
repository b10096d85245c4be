/*
 * Holds one bindable link string and raises a property change whenever it is set, including once
 * from the constructor.
 */
using Core.Utility.Custom;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    public class LoginWebLinksViewModel : ObservableObject
    {
        private string _loginWebLinks;

        public LoginWebLinksViewModel(string link)
        {
            LoginWebLinks = link;
        }

        public string LoginWebLinks
        {
            get => this._loginWebLinks;
            set
            {
                this._loginWebLinks = value;
                OnPropertyChanged(nameof(LoginWebLinks));
            }
        }
    }
}
