/*
 * Binds a view model to the current account, flags a signed-in account that lacks a UUID, and
 * derives permission checks and the subtitle from that account. Anonymous users pass the edit,
 * sensor and share checks but fail the transfer check.
 */
using System.ComponentModel;
using Core.Authentication.Model;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    public class AuthorizedViewModelBase : NavigationPageBase
    {
        public Account LoggedInAccount { get; set; }
        public AuthorizedViewModelBase(Page page) : base(page)
        {
            LoggedInAccount = Account.Current;
            if (!LoggedInAccount.IsAnonymous && string.IsNullOrEmpty(LoggedInAccount.UUID))
            {
                // The invalid_token broadcast uses the account as sender; construction continues
                // afterwards.
                MessagingCenter.Send<object, object>(LoggedInAccount, "invalid_token", null);
            }
            // The subtitle is refreshed when either login flag changes; other property changes are
            // ignored.
            LoggedInAccount.PropertyChanged += LoggedInAccount_PropertyChanged;
            SetSubtitle();
        }

        public bool IsAnonymousUser()
        {
            return LoggedInAccount == null || LoggedInAccount.IsAnonymous;
        }

        public bool IsEditable 
        {
            get 
            { 
                return CanEdit(); 
            }

        }

        public virtual bool CanEdit()
        {
            return IsAnonymousUser() || LoggedInAccount.EditGranted;
        }

        public bool CanTransfer()
        {
            // Transfer is the one check anonymous users fail; signed-in users need
            // TransferGranted.
            return !IsAnonymousUser() && LoggedInAccount.TransferGranted;
        }

        public bool CanConnectToSensor()
        { 
            return IsAnonymousUser() || LoggedInAccount.AppConnectGranted;
        }

        public bool CanShare()
        {
            return IsAnonymousUser() || LoggedInAccount.ShareGranted;
        }

        private void SetSubtitle()
        {
            Subtitle = LoggedInAccount?.CompanyName;
        }

        private void LoggedInAccount_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(LoggedInAccount.SmartRockLoggedIn):
                case nameof(LoggedInAccount.SmartConcreteLoggedIn):
                    SetSubtitle();
                    break;
                default:
                    break;
            }
        }
    }
}
