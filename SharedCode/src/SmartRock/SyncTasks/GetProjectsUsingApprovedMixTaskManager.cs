/*
 * Fetches the clients whose projects use approved mixes, returns them, and queues a save of their
 * projects to the local database. Clients of the signed-in company are dropped before saving. The
 * remaining projects are flattened into one list and passed to
 * CloudServiceManager.ParseSyncRequestProjectsResult inside a transaction. Errors reported by the
 * task are logged and give a null return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.DAL.APICloudServices;
using Core.DAL.DBModel;
using Core.DAL.JsonModel;
using Core.Utility;
using Core.Authentication;
using Core.DAL.DBServices;
using Core.Utility.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Realms;
using Xamarin.Forms;
using SmartRock.Models;

namespace SmartRock.SyncTasks
{
    public class GetProjectsUsingApprovedMixTaskManager
    {
        public static async Task<List<ProducerClientResponse>> GetProjectsUsingApprovedMix(DALServiceManager _dbwork)
        {
            var result = await TaskManager.StartBackgroundTask(
                async (token) =>
                {
                    List<ProducerClientResponse> producerclientprojects = new List<ProducerClientResponse>();
                    var clientsResponse = await (await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().GetProjectsUsingApprovedMix()).Content.ReadAsStringAsync();
                    JObject clients = JsonConvert.DeserializeObject<JObject>(clientsResponse);
                    // The reply is a JSON object whose property names are ignored, so
                    // {"x":{...},"y":{...}} yields two entries in document order.
                    foreach (var property in clients.Properties())
                    {
                        ProducerClientResponse producerclient = property.Value.ToObject<ProducerClientResponse>();
                        producerclientprojects.Add(producerclient);
                    }

                    return producerclientprojects;
                });

            // Network, bad-request and invalid-token errors are logged. Every IException, whether
            // listed here or not, ends in a null return.
            if (result != null && result is IException)
            {
                if (result is NetworkException)
                {
                    Logger.Debug(result.ToString());
                }
                if (result is BadRequestException)
                {
                    Logger.Debug(result.ToString());
                }
                else if (result is InvalidTokenException)
                {
                    Logger.Debug(result.ToString());
                }
                return null;
            }

            if (result != null)
            {
                IList<ProducerClientResponse> clients = (List<ProducerClientResponse>) result;

                // Keeps only clients with a named company that differs from
                // Account.Current.CompanyName, so this path never saves projects of the user's own
                // company.
                clients = clients
                    .Where(p => p.Company != null && !string.IsNullOrEmpty(p.Company.Name) && !p.Company.Name.Equals(Account.Current.CompanyName)).ToList();

                if (clients != null)
                {
                    // Each client's Projects are concatenated, so two clients with 3 and 2
                    // projects give a list of 5.
                    IList<Project> projectsDiff = clients.SelectMany(item => item.Projects).ToList();

                    // The transaction runs later on the main thread, under the lock and inside the
                    // try/catch.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lock (ThreadResourceManager.DBLocker)
                        {
                            try
                            {
                                _dbwork.StartTransaction();

                                CloudServiceManager.Current.ParseSyncRequestProjectsResult(ref projectsDiff, _dbwork);

                                _dbwork.CommitTransaction();
                            }
                            catch (Exception e)
                            {
                                Logger.Debug(e);
                                // A failure while parsing or committing is logged and cancels the
                                // transaction. By then the method may already have returned its
                                // result.
                                _dbwork.CancelTransaction();
                            }
                        }
                    });
                }
            }

            // The unfiltered result is returned, so callers still see the entries that were
            // excluded from the save.
            return (List<ProducerClientResponse>)result;
        }
    }
}
