/*
 * Fetches the producer's clients through the cloud authentication service on a background task and
 * turns the JSON body into a list of ProducerClients. The task hands back either that list or an
 * error object. The caller gets the list, gets a rethrown exception, or gets null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Authentication.CloudAuthenticationServices;
using Core.Utility;
using Core.Utility.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SmartRock.Models;

namespace SmartRock.SyncTasks
{
    public class ProducerClientsTaskManager
    {
        /// <summary>
        /// Fetches the producer's clients and deserializes the response body as a JSON array.
        /// </summary>
        public static async Task<List<ProducerClients>> GetProducerClients()
        {
            // The token argument is not used inside the lambda. Whatever the lambda returns or
            // fails with comes back as the untyped result checked below.
            var result = await TaskManager.StartBackgroundTask(
                async (token) =>
                {                    
                    var content = await ((HttpResponseMessage)await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().GetProducerClients()).Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<List<ProducerClients>>(content);
                });

            // Other IException types are returned as null.
            if (result != null && result is IException)
            {
                if (result is BadRequestException)
                {
                    throw result as BadRequestException;
                }
                else if (result is InvalidTokenException)
                {
                    throw result as InvalidTokenException;
                }
                else
                {
                    return null;
                }
            }

            // A null result passes through this cast as null, so callers must handle null as well
            // as an empty list.
            return (List<ProducerClients>)result;
        }
    }
}
