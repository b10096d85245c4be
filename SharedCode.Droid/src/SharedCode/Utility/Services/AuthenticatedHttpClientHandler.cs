/*
 * HttpClient handler that stamps each request with device and company headers, gzips any body and
 * refreshes the bearer token. SendAsync makes at most two passes. Each pass refreshes the
 * Authorization header through getToken when the request carries one, compresses the original
 * content again and sends it. A 401 received while a token was in use removes the token through
 * removeToken and triggers one more pass; the second response is returned whatever its status.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.Utility;
using Core.Utility.Exceptions;
using Core.Utility.Services;

namespace SharedCode.Utility.Services {
    public class AuthenticatedHttpClientHandler : HttpClientHandler {
        /// <summary>
        /// The token fetched by the last SetAuthorizationHeader call; SendAsync checks it to decide
        /// whether a 401 is worth a retry.
        /// </summary>
        private Token _token;
        private readonly Func<Task<Token>> getToken;
        private readonly Func<Task> removeToken;

        public AuthenticatedHttpClientHandler(Func<Task<Token>> getToken, Func<Task> removeToken) {
            this.getToken = getToken ?? throw new ArgumentNullException(nameof(getToken));
            this.removeToken = removeToken ?? throw new ArgumentNullException(nameof(removeToken));
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
                                                                     CancellationToken cancellationToken) {
            // The Uid header is added before the send loop, so a retry does not add it a second
            // time.
            request.Headers.Add("Uid", ServiceLocator.GetService<IDeviceInformation>().DeviceUUID);

            // The company header is added only when an account with a company UUID exists and the
            // caller has not already set the header.
            if (Account.Current != null && Account.Current.CompanyUUID != null &&
                !request.Headers.Contains("company-uuid"))
                request.Headers.Add("company-uuid", Account.Current.CompanyUUID);

            // The original content is kept so that each pass compresses it again, rather than
            // compressing the already-compressed replacement.
            var content = request.Content;
            HttpResponseMessage response = null;
            var retried = false;
            do {
                // Runs on every pass, so a retry picks up the token fetched after removeToken.
                await SetAuthorizationHeader(request);
                if (content != null) {
                    var contentType = content.Headers.ContentType;
                    using (var ms = new MemoryStream()) {
                        // leaveOpen is true so the MemoryStream survives disposal of the
                        // GZipStream, which writes the gzip footer; the stream is then rewound and
                        // sent.
                        using (var gzip = new GZipStream(ms, CompressionMode.Compress, true)) {

                            await content.CopyToAsync(gzip);
                            await gzip.FlushAsync();

                        }

                        ms.Position = 0;
                        var newContent = new StreamContent(ms);
                        newContent.Headers.Add("Content-Encoding", "gzip");
                        // The original content type is carried over to the compressed content.
                        newContent.Headers.ContentType = contentType;
                        request.Content = newContent;
                        // The send happens inside the using block because the new content reads
                        // from ms, which is disposed when the block ends.
                        response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                    }
                } else {
                    response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                }

                // The loop ends on any non-401 response, or when no access token was last fetched.
                // The request is resent at most once after the token has been removed.
                if (response.StatusCode != System.Net.HttpStatusCode.Unauthorized ||
                    _token?.AccessToken == null || retried)
                    break;

                retried = true;
                await removeToken();
            } while (true);

            return response;
        }

        /// <summary>
        /// Only requests that already carry an Authorization header get a token: the header's
        /// scheme is kept and its parameter is replaced by the fetched access token. A null token
        /// throws InvalidTokenException, which ends SendAsync.
        /// </summary>
        private async Task SetAuthorizationHeader(HttpRequestMessage request) {
            var existingHeader = request.Headers.Authorization;
            if (existingHeader != null) {
                var token = await getToken().ConfigureAwait(false);
                _token = token;
                if (_token == null) {
                    throw new InvalidTokenException();
                }

                request.Headers.Authorization =
                    new AuthenticationHeaderValue(existingHeader.Scheme, _token?.AccessToken);
            }
        }
    }
}
