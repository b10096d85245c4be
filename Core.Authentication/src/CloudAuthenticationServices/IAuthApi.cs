/*
 * Declares the Refit HTTP endpoints for getting an OAuth token and asking for a password reset;
 * neither call carries a bearer header.
 */
namespace Core.Authentication.CloudAuthenticationServices
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Threading;
    using System.Net.Http;
    using Refit;
    using Core.Authentication.Model;

    /// <summary>
    /// Auth API interface, for all cloud authentication services.
    /// </summary>
    public interface IAuthApi
    {
        /// <summary>
        /// The dictionary is sent URL-encoded, one form field per entry, and the reply is
        /// deserialized into a Token.
        /// </summary>
        [Post("/backend/api/oauth/token/")]
        Task<Token> GetToken([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        /// <summary>
        /// The raw response is returned, so the caller reads the status itself.
        /// </summary>
        [Post("/backend/api/auth/password/reset/")]
        Task<HttpResponseMessage> RecoverPassword(RecoverPasswordRequest passwordRequest, CancellationToken cancellationToken = new CancellationToken());
    }
}
