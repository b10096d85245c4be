/*
 * Downloads the mixes approved for the current company, stores them locally and returns them.
 * Under DBLocker it first records the company's approved mix UUIDs in their own transaction, then
 * adds or updates each mix record. BadRequestException and InvalidTokenException are rethrown.
 * Other IException results, and any result that is not a ConcreteMix list, return null.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.DAL.APICloudServices;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace SmartRock.SyncTasks
{
    public class SyncApprovedProducerMixTaskManager
    {
        public static async Task<IList<ConcreteMix>> SyncApprovedProducerMix(string companyUuid)
        {
            var result = await TaskManager.StartNetworkBackgroundTask(async (token) =>
            {
                var approvedProducerMix = await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().GetApprovedMixForCompany();

                return JsonConvert.DeserializeObject<IList<ConcreteMix>>(approvedProducerMix);
            }, string.Empty);

            if (result is IException)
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

            if (result is IList<ConcreteMix> items)
            {
                lock (ThreadResourceManager.DBLocker)
                {
                    // A new DALServiceManager for the "Production" store is created on each call
                    // and shared by both save steps.
                    DALServiceManager _dbwork = new DALServiceManager("Production");

                    try
                    {
                        // SaveApprovedMixUUID commits before SaveApprovedMixes starts, so if the
                        // second step throws, the UUID list is already committed when the
                        // exception is caught.
                        SaveApprovedMixUUID(companyUuid, items, _dbwork);
                        SaveApprovedMixes(companyUuid, items, _dbwork);
                    }
                    catch (System.Exception e)
                    {
                        Logger.Debug(e);
                        _dbwork.CancelTransaction();
                    }
                }

                // The downloaded items are returned even when saving failed, because the exception
                // is only logged.
                return items;
            }

            return null;
        }

        private static void SaveApprovedMixUUID(string companyUuid, IList<ConcreteMix> mixes, DALServiceManager dALServiceManager)
        {
            var createdAt = DateTimeTool.GetUTCDateTimeStampInSecond();

            dALServiceManager.StartTransaction();

            var approvedProducerMix = new ApprovedProducerMix
            {
                CompanyUuid = companyUuid,
                CreatedAt = createdAt
            };

            // The UUID list is rebuilt in the order of the mixes with duplicates kept, so mixes A,
            // B, A give [A, B, A].
            approvedProducerMix.MixUUIDS.Clear();

            foreach (var mix in mixes)
            {
                approvedProducerMix.MixUUIDS.Add(mix.UUID);
            }

            var existingApprovedProducerMix = dALServiceManager.GetApprovedProducerMix(companyUuid);

            // A new company gets a copy of the built record. An existing record keeps its
            // CreatedAt and has its list replaced in place, so [C] becomes [A, B], and an empty
            // download leaves it empty.
            if (null == existingApprovedProducerMix)
            {
                dALServiceManager.Add(approvedProducerMix.Copy());
            }
            else
            {
                existingApprovedProducerMix.MixUUIDS.Clear();

                foreach (var mixUUID in approvedProducerMix.MixUUIDS)
                {
                    existingApprovedProducerMix.MixUUIDS.Add(mixUUID);
                }
            }

            dALServiceManager.CommitTransaction();
        }

        private static void SaveApprovedMixes(string companyUuid, IList<ConcreteMix> mixes, DALServiceManager dALServiceManager)
        {
            foreach (var mixes_Inner in mixes)
            {
                var mix = dALServiceManager.GetMixByUUID(mixes_Inner.UUID);

                // Mixes are matched by UUID alone. Unknown ones are added, and known ones are
                // updated from the downloaded mix and the stored one.
                if (null == mix)
                {
                    dALServiceManager.Add(mixes_Inner);
                }
                else
                {
                    dALServiceManager.Update(mixes_Inner, mix);
                }
            }
        }
    }
}
