/*
 * Holds one link string for binding and raises a change notification whenever WebLink is set,
 * including once from the constructor.
 */
using Core.Utility.Custom;

namespace Core.UI.ViewModels
{
    public class WebLinkViewModel: ObservableObject    
    {
        private string _webLink;
        public WebLinkViewModel(string link)
        {
            WebLink = link;
        }

        public string WebLink
        {
            get => _webLink;
            set
            {
                _webLink = value;
                OnPropertyChanged(nameof(WebLink));
            }
        }
    }
}
