/*
 * Implements IAuthApi without network calls: GetToken returns whatever Token was assigned to
 * userToken.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Refit;

namespace Core.Authentication.CloudAuthenticationServices.Mockup
{
    public class ImpAuthApiMock : IAuthApi
    {
        /// <summary>
        /// Set this before calling GetToken; it is returned as is, null included.
        /// </summary>
        public Token userToken { get; set; }

        /// <summary>
        /// The form data is ignored, and with no await inside, the task completes at once.
        /// </summary>
        public async Task<Token> GetToken([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data)
        {
            return userToken;
        }

        /// <summary>
        /// Both arguments are ignored.
        /// </summary>
        public Task<HttpResponseMessage> RecoverPassword(RecoverPasswordRequest passwordRequest, CancellationToken cancellationToken = new CancellationToken())
        {
            return null;
        }
    }
}
