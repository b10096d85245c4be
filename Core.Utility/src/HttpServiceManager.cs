/*
 * Sends HTTP requests to the backend and returns the response body as a string. The endpoint
 * overload builds a full URI from the server URL and an optional query, then calls the URI
 * overload. That overload uses GET, or POST with a JSON body when a body is given. On this machine
 * it sends requests for other hosts to the configured server instead. Before sending,
 * FlattenArrays turns every JSON array in the body into a plain string value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Core.Utility.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Core.Utility
{
    public static class HttpServiceManager
    {
        public static async Task<string> GetStringAsync(string endPoint, Dictionary<string, string> query = null, Dictionary<string, object> body = null, CancellationToken cancellationToken = default)
        {
            var uri = PropertyGenerator.GetServerURL() + endPoint;

            if (query != null)
            {
                // Pairs are joined as given, with no URL encoding. For example, {a: 1, b: x} gives
                // "?a=1&b=x". An empty dictionary still adds a lone "?".
                var items = new List<string>();

                foreach (var item in query)
                    items.Add($"{item.Key}={item.Value}");

                uri += "?" + string.Join("&", items);
            }

            return await GetStringAsync(uri, body, cancellationToken);
        }

        public static async Task<string> GetStringAsync(string requestUri, Dictionary<string, object> body = null, CancellationToken cancellationToken = default)
        {
            // The method depends only on the body: null means GET, and any body, even an empty
            // one, means POST.
            var request = new HttpRequestMessage() { RequestUri = new Uri(requestUri), Method = body == null ? HttpMethod.Get : HttpMethod.Post };

            // On this machine (Local / Dynamic) a request for another host goes to the server with
            // the same path and query.
            var server = new Uri(PropertyGenerator.GetServerURL());
            if (PropertyGenerator.IsThisMachine() && request.RequestUri.Authority != server.Authority)
                request.RequestUri = new Uri(server, request.RequestUri.PathAndQuery);

            if (body != null)
            {
                var root = JObject.FromObject(body);
                FlattenArrays(root);
                var data = root.ToString(Formatting.None);
                request.Content = new StringContent(data, Encoding.UTF8, "application/json");
            }

            // A new HttpClient is made and disposed for each call. The body is returned whatever
            // the status code, since SendAsync does not throw on error statuses.
            using (var client = new HttpClient())
            using (var response = await client.SendAsync(request, cancellationToken))
            using (response?.Content)
                return await response.Content.ReadAsStringAsync();
        }

        private static void FlattenArrays(JToken token)
        {
            if (token is JArray array)
            {
                var text = array.ToString(Formatting.None);
                // The array becomes its compact JSON text without the outer brackets. For example,
                // [1,2] becomes "1,2", ["a","b"] becomes "\"a\",\"b\"", and [] becomes an empty
                // string. Nested arrays go in with the outer one and are not visited.
                array.Replace(new JValue(text.Substring(1, text.Length - 2)));
                return;
            }

            // ToList takes a snapshot first, because Replace changes the children while they are
            // being enumerated.
            foreach (var child in token.Children().ToList())
                FlattenArrays(child);
        }
    }
}
