/*
 * Downloads the producers of approved mixes and saves them, with their plants and each plant's
 * mixes, into the local database in one transaction. The JSON reply is deserialised into a
 * Producer list on a network background task. BadRequestException and InvalidTokenException are
 * rethrown, and other IException results return false. Otherwise the boolean tells whether the
 * save committed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Authentication.CloudAuthenticationServices;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Exceptions;
using Newtonsoft.Json;

namespace SmartRock.SyncTasks
{
    public class RequestProducersTaskManager
    {
        public static async Task<bool> GetProducersFromApprovedMixes(DALServiceManager dALServiceManager)
        {
            var result = await TaskManager.StartNetworkBackgroundTask(async (token) =>
            {
                var producersFromApprovedMixes = await ServiceLocator.GetService<ICloudAuthenticationServiceManager>().GetProducersFromApprovedMixes();

                return JsonConvert.DeserializeObject<IList<Producer>>(producersFromApprovedMixes);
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

                return false;
            }

            // The && short-circuits, so a result that is not a Producer list, such as a null
            // deserialisation result, returns false without touching the database.
            return result is IList<Producer> && SaveProducers(result as IList<Producer>, dALServiceManager);
        }

        /// <summary>
        /// The lock keeps other DBLocker users out while the transaction is open. A null or empty
        /// list still opens and commits an empty transaction. Any exception in the tree is logged,
        /// cancels the transaction, and gives false.
        /// </summary>
        private static bool SaveProducers(IList<Producer> data, DALServiceManager dALServiceManager = null)
        {
            lock (ThreadResourceManager.DBLocker)
            {
                try
                {
                    // Start transaction
                    dALServiceManager.StartTransaction();

                    if (data != null && data.Count > 0)
                    {
                        foreach (var producer in data)
                        {
                            // Writes go top-down, so 1 producer with 2 plants of 3 mixes each
                            // gives 1 + 2 + 6 = 9 updates.
                            dALServiceManager.Update(producer, true);
                            SavePlants(dALServiceManager, producer.Plants);
                        }
                    }

                    return dALServiceManager.CommitTransaction();
                }
                catch (System.Exception e)
                {
                    Logger.Debug(e);
                    dALServiceManager.CancelTransaction();
                }

                return false;
            }
        }

        private static void SavePlants(DALServiceManager dALServiceManager, IList<Plant> plants)
        {
            if (plants != null && plants.Count > 0)
            {
                foreach (var plant in plants)
                {
                    dALServiceManager.Update(plant, true);
                    SaveMixes(dALServiceManager, plant.Mixes);
                }
            }
        }

        private static void SaveMixes(DALServiceManager dALServiceManager, IList<ConcreteMix> mixes)
        {
            if (mixes != null && mixes.Count > 0)
            {
                foreach (var mix in mixes)
                {
                    dALServiceManager.Update(mix, true);
                }
            }
        }
    }
}
