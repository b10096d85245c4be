/*
 * Wraps two company calls of the cloud authentication service: listing the companies the user
 * belongs to, and sending the chosen company. Each call runs through
 * TaskManager.StartNetworkBackgroundTask, which hands back a plain object and returns failures as
 * IException values instead of throwing them. Each method therefore inspects the result
 * afterwards. BadRequestException and InvalidTokenException are rethrown to the caller, and any
 * other IException turns into a null return.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.DAL.APICloudServices;
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Exceptions;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace SmartRock.SyncTasks
{
    public static class CompanySelectionTaskManager
    {
        public static async Task<List<PlatformUsers>> GetCompanyListForUser()
        {
            List<PlatformUsers> response = new List<PlatformUsers>();
            var result = await TaskManager.StartNetworkBackgroundTask(
                async (token) =>
                {
                    response = await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().GetListOfCompanies();
                    return response;
                });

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


            // The cast assumes the service produced a List<PlatformUsers>, and a null result
            // passes through it as null.
            return (List<PlatformUsers>)result;
        }

        public static async Task<object> SetCompanySelected(PlatformUsers companyselected)
        {
            var result = await TaskManager.StartNetworkBackgroundTask(async (token) =>
            {
                var response = await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().CompanySelection(companyselected);

                return response;
            });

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

            // On success the service response is handed back as an untyped object for the caller
            // to interpret.
            return result;
        }
    }
}
