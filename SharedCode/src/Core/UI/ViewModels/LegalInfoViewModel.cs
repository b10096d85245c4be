/*
 * Shows the legal text bundled in the assembly in a web view and records acceptance of the terms
 * before going back. The button reads as an OK label once the terms were accepted, otherwise as an
 * accept label.
 */
using System.IO;
using System.Reflection;
using System.Windows.Input;
using Core.Utility;
using Core.Utility.Properties;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    public class LegalInfoViewModel : NavigationPageBase
    {
        public HtmlWebViewSource legalText { get; set; }
        public string LegalInfoButtonText { get; set; }

        public LegalInfoViewModel(ContentPage page) : base(page)
        {
            legalText = new HtmlWebViewSource();
            legalText.Html = GetHtml();

            if (AppProperties.Instance().IsTermAndConditionAccepted)
            {
                LegalInfoButtonText = StringService.GetLocalizedString("all_ok_uppercase");
            }
            else
            {
                LegalInfoButtonText = StringService.GetLocalizedString("tnc_accept");
            }

            InitializeToolBar(StringService.GetLocalizedString("all_legal_info"), false, false, null, false, LineBreakMode.TailTruncation, false);
        }

        public static string GetHtml()
        {
            var assembly = typeof(LegalInfoViewModel).GetTypeInfo().Assembly;
            // The resource name is fixed; if it is missing, the stream is null and the
            // StreamReader constructor throws ArgumentNullException.
            Stream stream = assembly.GetManifestResourceStream("SmartRock.Resources.legal_info.html");

            string text;
            using (var reader = new System.IO.StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }
            return text;
        }

        /// <summary>
        /// A new Command is created on every read of this property.
        /// </summary>
        public ICommand CommandAccept => new Command(() => TermAndConditionAccepted());

        private void TermAndConditionAccepted()
        {
            // The flag is only ever set to true here; navigation back happens whether or not it
            // was already set.
            if (AppProperties.Instance().IsTermAndConditionAccepted == false)
            {
                AppProperties.Instance().IsTermAndConditionAccepted = true;
            }

            var navigationService = ServiceLocator.GetService<INavigationService>();
            navigationService.GoBack();
        }
    }

}
