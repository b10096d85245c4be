/*
 * Interactor contract for account registration. It holds a presenter, a router and a
 * string-to-string map of country codes, with setup, registration, opening the terms and resending
 * a confirmation to a given email. It also offers continuing as a guest and three awaitable checks
 * for an existing email, company and username.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Authentication;

namespace Core.UI.Scene.RegisterAccount
{
    public interface RegisterAccountBusinessLogic
    {
        RegisterAccountDisplayLogic Presenter { get; set; }
        RegisterAccountRoutingLogic Router { get; set; }

        Dictionary<string, string> CountryCodes { get; set; }

        void Setup();

        void RegisterAccount();

        void OpenTermsAndCondition();

        void ResendEmailConfirmation(string email);

        void ContinueAsGuest();

        Task CheckEmailAlreadyExist();

        Task CheckCompanyAlreadyExist();

        Task CheckUsernameAlreadyExist();

    }
}
