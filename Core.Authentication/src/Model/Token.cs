using Newtonsoft.Json;

namespace Core.Authentication.Model
{
    /// <summary>
    /// The answer of the OAuth token endpoint (oauth/token/), in the OAuth 2.0 field names.
    /// </summary>
    public class Token
    {
        /// <summary>
        /// Sent as the bearer value. Null once the token has been removed after a 401.
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Trades for a new access token with the refresh_token grant. Absent on anonymous
        /// (client_credentials) tokens.
        /// </summary>
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
    }
}
