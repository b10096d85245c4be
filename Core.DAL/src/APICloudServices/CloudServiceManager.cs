/*
 * Keeps the local database and a cloud back end in step through a Refit-generated sync API. Each
 * sync builds a request body from local data or from a single UUID, sends it, and merges the
 * returned diff into the database inside one transaction held under
 * ThreadResourceManager.DBLocker. Project sync can then send back a response carrying local values
 * for items the back end marked for push. Producers, plants and mixes form one tree; thresholds,
 * mixes and projects with their sections and sensors form another, and GlobalValues.App picks
 * endpoints and whether mixes take part. Public entry points catch their errors, post
 * MessagingCenter messages for token and API failures, and report the outcome as a bool, object or
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.DAL.JsonModel;
using Core.Utility;
using Core.Utility.Exceptions;
using Core.Utility.Messages;
using Core.Utility.Services;
using Newtonsoft.Json;
using Refit;
using Xamarin.Forms;

namespace Core.DAL.APICloudServices
{
    /// <summary>
    /// Builds on the authentication manager, so every sync call uses its HttpClient, Settings and
    /// User; one shared instance is reached through Current, though the public constructor still
    /// allows others.
    /// </summary>
    public class CloudServiceManager : CloudAuthenticationServiceManager
    {
        /// <summary>
        /// Guards only the first creation of _instance in Current; no other member takes this lock.
        /// </summary>
        static readonly object _lockObj = new object();
        /// <summary>
        /// Volatile so a thread that reads it outside the lock in Current sees a fully built
        /// instance, not a half-published reference.
        /// </summary>
        static volatile CloudServiceManager _instance = null;

        /// <summary>
		/// Gets or sets the Sync API service.
		/// </summary>
        public ISyncApi SyncApiService { get; set; }

        /// <summary>
        /// The account type goes straight to the base; Current always asks for CloudAccount.
        /// </summary>
        public CloudServiceManager(AccountType accountType = AccountType.CloudAccount) : base(accountType) { }

        #region override functions

        /// <summary>
        /// Runs the base refresh first and only then builds SyncApiService from HttpClient and
        /// Settings, so the sync API is bound to the values the base update leaves behind; building
        /// it before the base call would bind it to the values from before the update.
        /// </summary>
        public override void UpdateHttpClientServices()
        {
            base.UpdateHttpClientServices();
            SyncApiService = RestService.For<ISyncApi>(HttpClient, Settings);
        }

        #endregion

        #region singleton

        public static CloudServiceManager Current
        {
            get {
                // Double-checked locking: the outer test skips the lock once an instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // creating one.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new CloudServiceManager(AccountType.CloudAccount);
                        }
                    }
                }

                return _instance;
            }
        }

        #endregion

        /// <summary>
        /// Syncs the producer asynchronous.
        /// </summary>
        /// <returns>The producer asynchronous.</returns>
        public async Task<bool> SyncProducerAsync(Producer producer = null, SyncProducerScope isFor = SyncProducerScope.ProducersOnly, DALServiceManager dALServiceManager = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            try
            {
                // With no manager passed, a new DALServiceManager is made here and another one
                // again for the parse step, so the request and the merge then use two separate
                // instances.
                SyncProducerRequestResult result = await SendSyncProducerRequest(producer, isFor, dALServiceManager ?? new DALServiceManager(), cancellationToken);
                // A null result is treated as success with nothing to merge, and the database is
                // not touched.
                if(result == null)
                {
                    return true;
                }

                // A cancellation that arrives after the reply still returns true and discards the
                // reply unmerged; a token that was never supplied equals default and skips the
                // check.
                if (cancellationToken != default(System.Threading.CancellationToken) 
                    && cancellationToken.IsCancellationRequested)
                {
                    return true;
                }

                // Returns what the transactional merge returns: the commit outcome, or false if
                // merging threw and was rolled back.
                return (ParseSyncProducerRequestResult(result, dALServiceManager ?? new DALServiceManager()));
            }
            catch (InvalidTokenException)
            {
                // Posts invalid_token with a null argument so subscribers can react to the
                // rejected token; nothing is logged on this path.
                MessagingCenter.Send<object, object>(this, "invalid_token", null);
                return false;
            }
            catch (ApiException apiException)
            {
                // Reports the failure to subscribers of message as a localized all_sync_failed
                // error that carries the HTTP status code of the failed call.
                MessagingCenter.Send<object, Message>(this, "message", new Message { Text = StringService.GetLocalizedString("all_sync_failed"), Code = (int)apiException.StatusCode, Type = MessageType.Error });
                return false;
            }
            catch (Exception ex)
            {
                // Cancellation ends quietly with false; every other exception is logged and also
                // yields false, so no exception leaves this method.
                if (!(ex is System.OperationCanceledException))
                {
                    Logger.Debug(ex);
                }
                return false;
            }
        }

        /// <summary>
        /// Gets all producers and their plants and mixes asynchronous
        /// </summary>
        /// <returns>All producers asynchronous.</returns>
        async Task<SyncProducerRequestResult> GetAllProducers()
        {
            // The API yields the raw JSON string, which is turned into the result type here with
            // Json.NET.
            string result = await SyncApiService.SendSyncAllProducersRequest();
            return JsonConvert.DeserializeObject<SyncProducerRequestResult>(result);
        }

        /// <summary>
        /// Sends the Sync Producer request
        /// </summary>
        /// <returns>producer result object</returns>
        async Task<SyncProducerRequestResult> SendSyncProducerRequest(Producer producer = null, SyncProducerScope isFor = SyncProducerScope.ProducersOnly, DALServiceManager dALServiceManager = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            if (dALServiceManager == null)
            {
                dALServiceManager = new DALServiceManager();
            }

            // The body holds either the single producer given or every active producer read from
            // the database.
            SyncProducerRequest body = GetSyncProducerRequestBody(producer, dALServiceManager);
            if (body == null)
            {
                return null;
            }

            // The serialized text is only written to the debug output; the API call below is
            // handed the body object itself.
            string t = JsonConvert.SerializeObject(body);
            System.Diagnostics.Debug.WriteLine(t);

            // LogoOnly and MixesOnly each have their own endpoint; every other scope, All and
            // ProducersOnly included, goes to the general producers endpoint.
            if (isFor == SyncProducerScope.LogoOnly)
            {
                return await SyncApiService.SendSyncProducerLogoRequest(body, cancellationToken);
            }
            else if (isFor == SyncProducerScope.MixesOnly)
            {
                return await SyncApiService.SendSyncProducerMixesRequest(body, cancellationToken);
            }
            else
            {
                return await SyncApiService.SendSyncProducersRequest(body, cancellationToken);
            }
        }

        /// <summary>
        /// Gets the sync producer request body.
        /// </summary>
        /// <returns>The sync producer request body.</returns>
        SyncProducerRequest GetSyncProducerRequestBody(Producer producer = null, DALServiceManager dALServiceManager = null)
        {
            // A null producer means all active producers, read under DBLocker; if the query
            // returns null, the ?. leaves the list null and SyncProducerRequest is built from that
            // null.
            List<Producer> producers = new List<Producer>();
            if (producer == null)
            {
                if (dALServiceManager == null)
                {
                    dALServiceManager = new DALServiceManager();
                }

                lock (ThreadResourceManager.DBLocker)
                {
                    producers = dALServiceManager.GetActiveProducers()?.ToList();
                }
            }
            else
            {
                producers.Add(producer);
            }

            SyncProducerRequest request = new SyncProducerRequest(producers);
            return request;
        }

        /// <summary>
        /// Syncs the user projects asynchronous.
        /// </summary>
        /// <returns>The async.</returns>
        public async Task<bool> SyncProjectsAsync(DALServiceManager dALServiceManager = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            try
            {
                Logger.Debug("syncing...");

                // Clears the shared static stop flag so a stop requested during an earlier run
                // does not end this one; another caller can set it while the loop runs to stop
                // after the current round.
                CloudAuthenticationServiceManager.stopSync = false;
                bool hasMore = false;
                // Each round builds a new request from the current database state, merges the
                // reply, and, when the merge found items to push, answers with a SyncResponse;
                // rounds repeat while the server reports HasMore.
                do
                {
                    SyncRequestResult requestResult = await SendSyncRequestAsync(dALServiceManager ?? new DALServiceManager(), cancellationToken);
                    // A null reply ends the whole run as a success, even in a later round after
                    // earlier rounds merged data.
                    if (requestResult == null)
                    {
                        return true;
                    }

                    // Checked both before and after the merge; after the merge the database is
                    // already committed, so returning there only skips sending the push response.
                    if (cancellationToken != default(System.Threading.CancellationToken)
                        && cancellationToken.IsCancellationRequested)
                    {
                        return true;
                    }

                    SyncResponse response = ParseSyncRequestResult(requestResult, dALServiceManager ?? new DALServiceManager());
                    if (cancellationToken != default(System.Threading.CancellationToken)
                        && cancellationToken.IsCancellationRequested)
                    {
                        return true;
                    }

                    // A null response means nothing needed pushing in this round, so no reply is
                    // sent back.
                    if (response != null)
                    {
                        string t = JsonConvert.SerializeObject(response);
                        System.Diagnostics.Debug.WriteLine(t);

                        await SendSyncResponseAsync(response, cancellationToken);
                    }

                    // HasMore comes from the request result, not from the response, so paging
                    // continues even through rounds that had nothing to push.
                    hasMore = requestResult.HasMore;
                    if (hasMore)
                    {
                        Logger.Debug("syncing has more...");
                    }
                } while (hasMore && !CloudAuthenticationServiceManager.stopSync);

                Logger.Debug("syncing finished...");
                // Reset again on normal completion; the catch paths return without touching the
                // flag.
                CloudAuthenticationServiceManager.stopSync = false;
                return true;
            }
            catch (InvalidTokenException)
            {
                MessagingCenter.Send<object, object>(this, "invalid_token", null);
                return false;
            }
            catch (ApiException apiException)
            {
                MessagingCenter.Send<object, Message>(this, "message", new Message { Text = StringService.GetLocalizedString("all_sync_failed"), Code = (int)apiException.StatusCode, Type = MessageType.Error });
                return false;
            }
            catch (Exception ex)
            {
                if (!(ex is System.OperationCanceledException))
                {
                    Logger.Debug(ex);
                }
                return false;
            }
        }
        
        /// <summary>
        /// Syncs with project uuid asynchronous.
        /// </summary>
        /// <returns>yes if the project has been completely synced to local database.</returns>
        /// <param name="projectUUID">the project UUID.</param>
        public async Task<bool> SyncWithProjectUUIDAsync(string projectUUID, DALServiceManager dALServiceManager = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            try
            {
                bool hasMore = false;
                // counter tells the first round from later ones: round 0 asks for the single
                // project by UUID, and later rounds send the general body built from local data to
                // fetch the remaining pages.
                int counter = 0;
                do
                {
                    SyncRequestResult requestResult = null;
                    if (counter > 0)
                    {
                        // Called with no arguments, so later rounds build their body with a new
                        // DALServiceManager and send without the caller's cancellation token.
                        requestResult = await SendSyncRequestAsync();
                    }
                    else
                    {
                        // The first request names only this project, with EditedAt 0, and likewise
                        // goes out without the cancellation token.
                        requestResult = await SendSyncRequestWithProjectUUIDAsync(projectUUID);
                    }

                    if (cancellationToken != default(System.Threading.CancellationToken)
                        && cancellationToken.IsCancellationRequested)
                    {
                        // Cancellation returns false here, where SyncProjectsAsync returns true,
                        // because this method reports whether the project reached the database.
                        return false;
                    }

                    if (dALServiceManager == null)
                    {
                        dALServiceManager = new DALServiceManager();
                    }
                    // The returned SyncResponse is dropped, so items the server marks for push are
                    // never sent back in this flow.
                    ParseSyncRequestResult(requestResult, dALServiceManager);

                    hasMore = requestResult.HasMore;
                    counter++;
                } while (hasMore);
            }
            catch (InvalidTokenException)
            {
                MessagingCenter.Send<object, object>(this, "invalid_token", null);
                return false;
            }
            catch (ApiException apiException)
            {
                MessagingCenter.Send<object, Message>(this, "message", new Message { Text = StringService.GetLocalizedString("all_sync_failed"), Code = (int)apiException.StatusCode, Type = MessageType.Error });
                return false;
            }
            catch (Exception ex)
            {
                if (!(ex is System.OperationCanceledException))
                {
                    Logger.Debug(ex);
                }
                return false;
            }

            // Success means the project is now stored locally, checked through a new
            // DALServiceManager; a run in which the server sent nothing for that UUID returns
            // false.
            return (new DALServiceManager().GetProjectByUUID(projectUUID) != null);
        }
        
        /// <summary>
        /// Syncs with mix uuid asynchronous.
        /// </summary>
        /// <returns>yes if the mix has been synced to local database.</returns>
        /// <param name="mixUUID">the mix UUID.</param>
        public async Task<bool> SyncWithMixUUIDAsync(string mixUUID, DALServiceManager dALServiceManager = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            try
            {
                // A single round: HasMore in the reply is not followed here.
                SyncRequestResult requestResult = await SendSyncRequestWithMixUUIDAsync(mixUUID);

                if (cancellationToken != default(System.Threading.CancellationToken)
                    && cancellationToken.IsCancellationRequested)
                {
                    return false;
                }

                if (dALServiceManager == null)
                {
                    dALServiceManager = new DALServiceManager();
                }
                // As in the project variant the response is dropped; outside the SmartResponse app
                // type the merge skips mixes altogether, so the final check only finds a mix that
                // was already stored.
                ParseSyncRequestResult(requestResult, dALServiceManager);
            }
            catch (InvalidTokenException)
            {
                MessagingCenter.Send<object, object>(this, "invalid_token", null);
                return false;
            }
            catch (ApiException apiException)
            {
                MessagingCenter.Send<object, Message>(this, "message", new Message { Text = StringService.GetLocalizedString("all_sync_failed"), Code = (int)apiException.StatusCode, Type = MessageType.Error });
                return false;
            }
            catch (Exception ex)
            {
                if (!(ex is System.OperationCanceledException))
                {
                    Logger.Debug(ex);
                }
                return false;
            }

            // True only if a mix with this UUID exists in the local database after the merge.
            return (new DALServiceManager().GetMixByUUID(mixUUID) != null);
        }

        public async Task<bool> LoadDemoDataFromCloudAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // Loads one of two fixed demo projects chosen by app type; the cancellation token is
            // not passed on to the sync.
            if (GlobalValues.App == AppType.BluRock)
            {
                return await SyncWithProjectUUIDAsync("ba5b6806-6396-4147-a731-6b5e32a69bd0");
            }
            return await SyncWithProjectUUIDAsync("cabde18e-15e2-4c6b-aac9-a62acfeb4b59");
        }

        #region manual sync operations

        //// response from back-end for producer request
        bool ParseSyncProducerRequestResult(SyncProducerRequestResult data, DALServiceManager dALServiceManager = null)
        {
            if (dALServiceManager == null)
            {
                dALServiceManager = new DALServiceManager();
            }

            // data must not be null; SyncProducerAsync returns before this point when the result
            // is null.
            IList<Producer> producersCloud = data.ProducersDiff;
            // DBLocker is held for the whole transaction, so other code taking the same lock
            // cannot reach the database between start and commit.
            lock (ThreadResourceManager.DBLocker)
            {
            try
            {
                dALServiceManager.StartTransaction();

                if (producersCloud != null && producersCloud.Count > 0)
                {
                    // Walks producer, then plant, then mix; each level is looked up or created
                    // before its children, so the children attach to the stored parent.
                    foreach (Producer producerCloud in producersCloud)
                    {
                        // A producer flagged ALREADY_SYNC_ALL is skipped together with its whole
                        // subtree; plants below use the same rule.
                        if (producerCloud.SyncStatus == SyncStatusType.ALREADY_SYNC_ALL)
                        {
                            continue;
                        }

                        Producer producerDB = ExchangeInfoBetweenCloudAndDB(producerCloud, dALServiceManager);
                        // A producer that is missing locally (possible when its status is not
                        // PULL) or soft-deleted stops the descent, so its plants and mixes are not
                        // merged.
                        if (producerDB == null || producerDB.IsDeleted)
                        {
                            continue;
                        }

                        IList<Plant> plantsCloud = producerCloud.Plants;
                        if (plantsCloud != null && plantsCloud.Count > 0)
                        {
                            foreach (Plant plantCloud in plantsCloud)
                            {
                                if (plantCloud.SyncStatus == SyncStatusType.ALREADY_SYNC_ALL)
                                {
                                    continue;
                                }

                                Plant plantDB = ExchangeInfoBetweenCloudAndDB(plantCloud, producerDB, dALServiceManager);
                                if (plantDB == null || plantDB.IsDeleted)
                                {
                                    continue;
                                }

                                IList<ConcreteMix> mixesOnSR = plantCloud.Mixes;
                                if (mixesOnSR != null && mixesOnSR.Count > 0)
                                {
                                    foreach (ConcreteMix mixCloud in mixesOnSR)
                                    {
                                        // Mixes have no skip check of their own; the exchange
                                        // below only changes a mix whose status is PULL.
                                        ExchangeInfoBetweenCloudAndDB(mixCloud, plantDB, dALServiceManager);
                                    }
                                }
                            }
                        }
                    }
                }

                // Success is whatever the commit reports.
                return dALServiceManager.CommitTransaction();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);

                // Any exception rolls back everything merged in this call and returns false
                // instead of rethrowing.
                dALServiceManager.CancelTransaction();
                return false;
            }
            }
        }

        Producer ExchangeInfoBetweenCloudAndDB(Producer producerCloud, DALServiceManager dALServiceManager = null)
        {
            if (dALServiceManager == null)
            {
                dALServiceManager = new DALServiceManager();
            }

            // Looked up by UUID across the database; for any status other than PULL the stored
            // producer, possibly null, is returned unchanged.
            Producer producerDB = dALServiceManager.GetProducerByUUID(producerCloud.UUID);
            if (producerCloud.SyncStatus == SyncStatusType.PULL)
            {
                if (producerDB == null)
                {
                    // A new producer is stored as the object Copy returns, not as the cloud
                    // instance itself.
                    producerDB = producerCloud.Copy() as Producer;
                    dALServiceManager.Add(producerDB, false);
                }
                else
                {
                    // Strict less-than, so equal timestamps copy the cloud values. Example: cloud
                    // 100, DB 120 marks the cloud item ALREADY_SYNC and keeps the DB; cloud 120,
                    // DB 120 copies the cloud fields onto the DB.
                    if (producerCloud.EditedAt < producerDB.EditedAt)
                    {
                        //already updated from local database
                        producerCloud.SyncStatus = SyncStatusType.ALREADY_SYNC;
                    }
                    else
                    {
                        VersusTool<Producer, Producer>.CopyPrimitiveFields(producerCloud, producerDB);
                    }
                }
            }

            return producerDB;
        }

        Plant ExchangeInfoBetweenCloudAndDB(Plant plantCloud, Producer producerDB, DALServiceManager dALServiceManager = null)
        {
            if (dALServiceManager == null)
            {
                dALServiceManager = new DALServiceManager();
            }

            // Plants are matched only among the given producer's plants, so a plant stored under
            // another producer is treated as new here.
            Plant plantDB = producerDB.Plants?.Where(entity => entity.UUID == plantCloud.UUID).FirstOrDefault();

            if (plantCloud.SyncStatus == SyncStatusType.PULL)
            {
                if (plantDB == null)
                {
                    plantDB = plantCloud.Copy() as Plant;
                    dALServiceManager.AddPlantToProducer(plantDB, producerDB, false);
                }
                else
                {
                    // Unlike producers, an equal timestamp counts as already synced: cloud 120 and
                    // DB 120 mark ALREADY_SYNC with no copy.
                    if (plantCloud.EditedAt <= plantDB.EditedAt)
                    {
                        //already updated from local database
                        plantCloud.SyncStatus = SyncStatusType.ALREADY_SYNC;
                    }
                    else
                    {
                        VersusTool<Plant, Plant>.CopyPrimitiveFields(plantCloud, plantDB);
                    }
                }
            }

            return plantDB;
        }

        ConcreteMix ExchangeInfoBetweenCloudAndDB(ConcreteMix mixCloud, Plant plantDB, DALServiceManager dALServiceManager = null)
        {
            if (dALServiceManager == null)
            {
                dALServiceManager = new DALServiceManager();
            }

            // Searches the plant's own mixes first and, only if absent there, the whole database
            // by UUID.
            ConcreteMix mixDB = plantDB.Mixes?.Where(entity => entity.UUID == mixCloud.UUID).FirstOrDefault();

            if (mixCloud.SyncStatus == SyncStatusType.PULL)
            {
                if(mixDB == null)
                {
                    // A mix already stored elsewhere takes the cloud fields and is then attached
                    // to this plant, so the stored mix is reused instead of a second copy being
                    // made here.
                    mixDB = dALServiceManager.GetMixByUUID(mixCloud.UUID);
                    if(mixDB == null)
                    {
                        mixDB = mixCloud.Copy() as ConcreteMix;
                    }
                    else
                    {
                        VersusTool<ConcreteMix, ConcreteMix>.CopyPrimitiveFields(mixCloud, mixDB);
                    }

                    dALServiceManager.AddMixToPlant(mixDB, plantDB, false);
                }
                else
                {
                    // Same less-or-equal rule as plants: a tie keeps the local mix.
                    if (mixCloud.EditedAt <= mixDB.EditedAt)
                    {
                        //already updated from local database
                        mixCloud.SyncStatus = SyncStatusType.ALREADY_SYNC;
                    }
                    else
                    {
                        VersusTool<ConcreteMix, ConcreteMix>.CopyPrimitiveFields(mixCloud, mixDB);
                    }
                }
            }

            return mixDB;
        }

        bool ParseSyncRequestMixesResult(IList<ConcreteMix> mixesCloud, IList<ConcreteMix> approvedMixesCloud, DALServiceManager dALServiceManager = null)
        {
            // Logged in means a user that is present, not anonymous and has a company UUID; the
            // threshold and project parsers use the same test.
            bool isLoggedIn = (User != null && !User.IsAnonymous && !string.IsNullOrEmpty(User.CompanyUUID));

            if (dALServiceManager == null)
            {
                dALServiceManager = new DALServiceManager();
            }

            bool ret = false;
            // Runs first so approved mixes pass through the PULL path below; it appends to
            // mixesCloud, the same list later placed in SyncResponse.
            AssignSyncStatusApprovedMixes(mixesCloud, approvedMixesCloud);

            if (mixesCloud != null && mixesCloud.Count > 0)
            {
                foreach (ConcreteMix mixCloud in mixesCloud)
                {
                    ConcreteMix mixDB = dALServiceManager.GetMixByUUID(mixCloud.UUID);
                    // Without a logged-in user a locally deleted mix is left alone, so the cloud
                    // neither updates nor revives it.
                    if (!isLoggedIn && mixDB != null && mixDB.IsDeleted)
                    {
                        continue;
                    }

                    SyncStatusType syncStatus = mixCloud.SyncStatus;
                    if (syncStatus == SyncStatusType.PULL)
                    {
                        if (mixDB == null)
                        {
                            mixDB = mixCloud.Copy() as ConcreteMix;
                            dALServiceManager.Add(mixDB, false);
                        }
                        else
                        {
                            // Strict less-than: cloud 100 against DB 120 marks ALREADY_SYNC, while
                            // equal timestamps copy the cloud values.
                            if (mixCloud.EditedAt < mixDB.EditedAt)
                            {
                                mixCloud.SyncStatus = SyncStatusType.ALREADY_SYNC;
                            }
                            else
                            {
                                VersusTool<ConcreteMix, ConcreteMix>.CopyPrimitiveFields(mixCloud, mixDB);
                            }
                        }
                    }
                    else if (syncStatus == SyncStatusType.PUSH)
                    {
                        // PUSH copies the local values onto the cloud object so the response
                        // carries them; a PUSH for a mix not stored locally is turned into
                        // ALREADY_SYNC.
                        if (mixDB != null)
                        {
                            VersusTool<ConcreteMix, ConcreteMix>.CopyPrimitiveFields(mixDB, mixCloud);
                            // Sets PUSH back on the cloud object, so it keeps that status even if
                            // the field copy carried over the local status.
                            mixCloud.SyncStatus = syncStatus;
                            ret = true;
                        }
                        else
                        {
                            mixCloud.SyncStatus = SyncStatusType.ALREADY_SYNC;
                        }
                    }
                }
            }

            // ret is true when at least one mix needs pushing.
            return ret;
        }

        void AssignSyncStatusApprovedMixes(IList<ConcreteMix> mixesCloud, IList<ConcreteMix> approvedMixesCloud)
        {
            // approvedMixesCloud must not be null, and mixesCloud must not be null when there are
            // approved mixes, since both are used without checks. Each approved mix is forced to
            // PULL and appended, so a UUID already in mixesCloud is then listed, and merged,
            // twice.
            foreach (ConcreteMix mix in approvedMixesCloud)
            {
                mix.SyncStatus = SyncStatusType.PULL;
                mixesCloud.Add(mix);
            }
        }

        bool ParseSyncRequestThresholdsResult(IList<ParameterThreshold> thresholdsCloud, DALServiceManager dALServiceManager = null)
        {
            if (dALServiceManager == null)
            {
                dALServiceManager = new DALServiceManager();
            }

            // Computed for the skip rule below, which spares locally deleted thresholds when no
            // user is logged in.
            bool isLoggedIn = (User != null && !User.IsAnonymous && !string.IsNullOrEmpty(User.CompanyUUID));

            bool ret = false;
            // A null or empty list merges nothing and returns false.
            if (thresholdsCloud != null && thresholdsCloud.Count > 0)
            {
                foreach (ParameterThreshold thresholdCloud in thresholdsCloud)
                {
                    ParameterThreshold thresholdDB = dALServiceManager.GetThresholdByUUID(thresholdCloud.UUID);
                    if (!isLoggedIn && thresholdDB != null && thresholdDB.IsDeleted)
                    {
                        continue;
                    }

                    SyncStatusType syncStatus = thresholdCloud.SyncStatus;
                    if (syncStatus == SyncStatusType.PULL)
                    {
                        if (thresholdDB == null)
                        {
                            thresholdDB = thresholdCloud.Copy() as ParameterThreshold;
                            dALServiceManager.Add(thresholdDB, false);
                        }
                        else
                        {
                            // Strict less-than, as for producers: only a strictly newer local edit
                            // keeps the local threshold.
                            if (thresholdCloud.EditedAt < thresholdDB.EditedAt)
                            {
                                thresholdCloud.SyncStatus = SyncStatusType.ALREADY_SYNC;
                            }
                            else
                            {
                                VersusTool<ParameterThreshold, ParameterThreshold>.CopyPrimitiveFields(thresholdCloud, thresholdDB);                                
                            }
                        }
                    }
                    else if (syncStatus == SyncStatusType.PUSH)
                    {
                        // PUSH copies the local threshold onto the cloud object and flags the
                        // round; without a stored threshold it becomes ALREADY_SYNC.
                        if (thresholdDB != null)
                        {
                            VersusTool<ParameterThreshold, ParameterThreshold>.CopyPrimitiveFields(thresholdDB, thresholdCloud);
                            thresholdCloud.SyncStatus = syncStatus;
                            ret = true;
                        }
                        else
                        {
                            thresholdCloud.SyncStatus = SyncStatusType.ALREADY_SYNC;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Merges one project by its sync status. PULL creates or updates the stored project and
        /// returns it; PUSH fills the cloud object from the stored one and sets hasPushItem.
        /// hasPushItem is only ever set to true, never cleared, so it builds up across calls
        /// sharing the same ref.
        /// </summary>
        Project ExchangeInfoBetweenCloudAndDB(Project projectCloud, ref bool hasPushItem, bool isLoggedIn = true, DALServiceManager dALServiceManager = null)
        {
            if (dALServiceManager == null)
            {
                dALServiceManager = new DALServiceManager();
            }

            Project projectDB = dALServiceManager.GetProjectByUUID(projectCloud.UUID);
            SyncStatusType syncStatus = projectCloud.SyncStatus;

            if (syncStatus == SyncStatusType.PULL)
            {
                if (projectDB == null)
                {
                    projectDB = projectCloud.Copy() as Project;
                    // A newly pulled project that has data (DataUpdatedAt not 0) starts unread for
                    // a logged-in user.
                    if (isLoggedIn && projectDB.DataUpdatedAt != 0)
                    {
                        projectDB.IsRead = false;
                    }
                    dALServiceManager.Add(projectDB, false,User);
                }
                else
                {
                    // Strict less-than: only a local edit newer than the cloud one keeps the local
                    // project.
                    if (projectCloud.EditedAt < projectDB.EditedAt)
                    {
                        projectCloud.SyncStatus = SyncStatusType.ALREADY_SYNC;
                    }
                    else
                    {
                        // A signed-out user's locally deleted project keeps its local state; for a
                        // logged-in user the cloud values overwrite it even when deleted.
                        if (isLoggedIn || !projectDB.IsDeleted)
                        {
                            // Captured before the copy, so it compares the DB values as they were
                            // before the cloud fields land on them. Example: DB read with
                            // DataUpdatedAt 50; cloud 50 stays read, cloud 60 becomes unread.
                            bool IsReadValue = projectCloud.DataUpdatedAt <= projectDB.DataUpdatedAt && projectDB.IsRead;

                            VersusTool<Project, Project>.CopyPrimitiveFields(projectCloud, projectDB);

                            // For signed-out users IsRead is left as the copy leaves it.
                            if (isLoggedIn)
                            {
                                projectDB.IsRead = IsReadValue;
                            }
                        }
                    }
                }

                return projectDB;
            }
            else if (syncStatus == SyncStatusType.PUSH)
            {
                if (projectDB != null)
                {
                    // Copies the local project onto the cloud object so the response sends local
                    // values.
                    VersusTool<Project, Project>.CopyPrimitiveFields(projectDB, projectCloud);
                    projectCloud.SyncStatus = syncStatus;
                    hasPushItem = true;
                }
                else
                {
                    projectCloud.SyncStatus = SyncStatusType.ALREADY_SYNC;
                }
            }

            // For statuses other than PULL and PUSH the stored project, or null, is returned
            // unchanged.
            return projectDB;
        }

        Section ExchangeInfoBetweenCloudAndDB(Section sectionCloud, Project projectDB, ref bool hasPushItem, bool isLoggedIn = true, DALServiceManager dALServiceManager = null)
        {
            if (dALServiceManager == null)
            {
                dALServiceManager = new DALServiceManager();
            }

            // Matched only among this project's stored sections.
            Section sectionDB = projectDB.Sections?.Where(entity => entity.UUID == sectionCloud.UUID).FirstOrDefault();
            SyncStatusType syncStatus = sectionCloud.SyncStatus;

            if (syncStatus == SyncStatusType.PULL)
            {
                if (sectionDB == null)
                {
                    sectionDB = sectionCloud.Copy() as Section;
                    // A newly pulled section that has data starts unread for a logged-in user.
                    if (isLoggedIn && sectionDB.DataUpdatedAt != 0)
                    {
                        sectionDB.IsRead = false;
                    }
                    dALServiceManager.AddSectionToProject(sectionDB, projectDB, false);
                }
                else
                {
                    // Strict less-than, as for projects.
                    if (sectionCloud.EditedAt < sectionDB.EditedAt)
                    {
                        sectionCloud.SyncStatus = SyncStatusType.ALREADY_SYNC;
                    }
                    else
                    {
                        if (isLoggedIn || !sectionDB.IsDeleted)
                        {
                            // Example: DB read with DataUpdatedAt 50; cloud 60 makes the section
                            // unread, cloud 50 leaves it read.
                            bool IsReadValue = sectionCloud.DataUpdatedAt <= sectionDB.DataUpdatedAt && sectionDB.IsRead;

                            VersusTool<Section, Section>.CopyPrimitiveFields(sectionCloud, sectionDB);

                            if (isLoggedIn) {
                                sectionDB.IsRead = IsReadValue;
                            }
                        }
                        else if(!isLoggedIn && sectionDB.IsDeleted)
                        {
                            // For a signed-out user's deleted section only the cloud EditedAt is
                            // taken, and the section stays deleted.
                            sectionDB.EditedAt = sectionCloud.EditedAt;
                        }
                    }
                }

                return sectionDB;
            }
            else if (syncStatus == SyncStatusType.PUSH)
            {
                if (sectionDB != null)
                {
                    // Local values go onto the cloud object, and the round is flagged for a push.
                    VersusTool<Section, Section>.CopyPrimitiveFields(sectionDB, sectionCloud);
                    sectionCloud.SyncStatus = syncStatus;
                    hasPushItem = true;
                }
                else
                {
                    sectionCloud.SyncStatus = SyncStatusType.ALREADY_SYNC;
                }
            }

            return sectionDB;
        }

        /// <summary>
        /// Sensors carry a Sync_status with separate Edit and Data codes instead of SyncStatusType:
        /// Edit drives the field merge and Data drives the temperature and humidity series. Returns
        /// the stored sensor, or null when none exists and the Edit branch did not create one.
        /// </summary>
        Sensor ExchangeInfoBetweenCloudAndDB(Sensor sensorCloud, Section sectionDB, ref bool hasPushItem, bool isLoggedIn = true, DALServiceManager dALServiceManager = null)
        {
            if (dALServiceManager == null)
            {
                dALServiceManager = new DALServiceManager();
            }

            Sensor sensorDB = sectionDB.Sensors?.FirstOrDefault(entity => entity.UUID == sensorCloud.UUID);
            // A missing Sync_status is created with Edit 0, which sends the sensor down the
            // create-or-update path below.
            if (sensorCloud.Sync_status == null)
            {
                sensorCloud.Sync_status = new SyncStatus();
                sensorCloud.Sync_status.Edit = 0;
            }
            SyncStatus sync_status = sensorCloud.Sync_status;

            if (sync_status.Edit == 0)
            {
                if (sensorDB == null)
                {
                    sensorDB = sensorCloud.Copy() as Sensor;
                    // A newly pulled sensor that has data starts unread for a logged-in user.
                    if(isLoggedIn && sensorDB.DataUpdatedAt != 0)
                    {
                        sensorDB.IsRead = false;
                    }
                    dALServiceManager.AddSensorToSection(sensorDB, sectionDB, false);
                }
                else
                {
                    // Cloud older than local: Edit is set to 2 and the method returns at once, so
                    // inheritance, the Data branch and the log entry below are all skipped for
                    // this sensor.
                    if (sensorCloud.EditedAt < sensorDB.EditedAt)
                    {
                        sensorCloud.Sync_status.Edit = 2;
                        return sensorDB;
                    }
                    else
                    {
                        if (isLoggedIn 
                            || !sensorDB.IsDeleted)
                        {
                            bool IsReadValue = sensorCloud.DataUpdatedAt <= sensorDB.DataUpdatedAt && sensorDB.IsRead;
                            // Keeps the local IsAIIgnored value through the copy by first writing
                            // it onto the cloud object, which also sends it back in any response.
                            sensorCloud.IsAIIgnored = sensorDB.IsAIIgnored;
                            VersusTool<Sensor, Sensor>.CopyPrimitiveFields(sensorCloud, sensorDB);                            
                            if (isLoggedIn) {
                                sensorDB.IsRead = IsReadValue;
                            }
                        }
                        else if (!isLoggedIn && sensorDB.IsDeleted)
                        {
                            // For a signed-out user's deleted sensor only EditedAt is taken from
                            // the cloud.
                            sensorDB.EditedAt = sensorCloud.EditedAt;
                        }
                    }
                }
                // Resolved against the stored sensor after the merge: "1" takes the section's
                // threshold, "0" takes the UUID on the cloud sensor, and any other value, or an
                // empty UUID, leaves the threshold null.
                ParameterThreshold threshold = null;

                //Section Inheriting Preset Threshold
                if (sensorDB.Threshold_Inheritance.Equals("1"))
                {
                    if (!string.IsNullOrEmpty(sectionDB.Section_Threshold))
                    {
                        threshold = dALServiceManager.GetThresholdByUUID(sectionDB.Section_Threshold);
                    }
                }
                //Sensor Inheriting Preset Threshold
                else if (sensorDB.Threshold_Inheritance.Equals("0"))
                {
                    if (!string.IsNullOrEmpty(sensorCloud.ThresholdUUID))
                    {
                        threshold = dALServiceManager.GetThresholdByUUID(sensorCloud.ThresholdUUID);
                    }
                }
                sensorDB.Threshold = threshold;

                //Section / Sensor Inherit Logic for Mixes
                ConcreteMix mix = null;
                //Section Inheriting
                if (sensorDB.Mix_Inheritance.Equals("1"))
                {
                    if (!string.IsNullOrEmpty(sectionDB.Section_Mix))
                    {
                        mix = dALServiceManager.GetMixByUUID(sectionDB.Section_Mix);
                    }
                }
                //Sensor Inheriting
                else if (sensorDB.Mix_Inheritance.Equals("0"))
                {
                    if (!string.IsNullOrEmpty(sensorCloud.MixUUID))
                    {
                        mix = dALServiceManager.GetMixByUUID(sensorCloud.MixUUID);
                    }
                }
                sensorDB.Mix = mix;

            }
            else if (sync_status.Edit == 1)
            {
                // Edit 1 copies local fields onto the cloud object and flags the round for a push;
                // nothing happens when the sensor is not stored.
                if (sensorDB != null)
                {
                    VersusTool<Sensor, Sensor>.CopyPrimitiveFields(sensorDB, sensorCloud);
                    hasPushItem = true;
                }
            }

            // Handled apart from Edit. Example: Data 0 with cloud 150 against DB 150 replaces the
            // local series and timestamp; cloud 100 against DB 150 only sets Data to 2, because
            // the Data 2 branch is not reached in the same call.
            if (sync_status.Data == 0)
            {
                if (sensorDB != null)
                {
                    if (sensorCloud.DataUpdatedAt < sensorDB.DataUpdatedAt)
                    {
                        sensorCloud.Sync_status.Data = 2;
                    }
                    else {
                        sensorDB.DataUpdatedAt = sensorCloud.DataUpdatedAt;
                        sensorDB.SetTemperatures(sensorCloud.TemperaturesData);
                        sensorDB.SetHumidities(sensorCloud.HumiditiesData);
                    }
                }
            }
            else if (sync_status.Data == 1)
            {
                if (sensorDB != null)
                {
                    // Data 1 copies the local timestamp, start time and both series onto the cloud
                    // object for the response.
                    sensorCloud.DataUpdatedAt = sensorDB.DataUpdatedAt;
                    sensorCloud.StartTimeAt = sensorDB.StartTimeAt;
                    sensorCloud.SetTemperatures(sensorDB.TemperaturesData);
                    sensorCloud.SetHumidities(sensorDB.HumiditiesData);
                    hasPushItem = true;
                }
            }
            else if (sync_status.Data == 2)
            {
                // Data 2 clears both series on the cloud object, so a response built from it
                // carries no readings.
                sensorCloud.SetTemperatures(null);
                sensorCloud.SetHumidities(null);
            }

            sensorCloud.Sync_status = sync_status;

            // Logged for every sensor that reaches this point; a null UUID is logged as an empty
            // string.
            Dictionary<string, string> logContext = new Dictionary<string, string>
            {
                { "deviceUUID", sensorCloud.UUID ?? "" },
                { "deviceEditedTime", $"{sensorCloud.EditedAt}" },
                { "deviceUpdatedTime", $"{sensorCloud.DataUpdatedAt}" }
            };
            DiagnosticTool.LogEvent(nameof(CloudServiceManager), "cloud_sensor_data_timestamp_logs", logContext);

            return sensorDB;
        }

        /// <summary>
        /// Merges the project tree and, through the ref, swaps projectsCloud for a filtered list
        /// holding only what belongs in the response; sections and sensors are filtered in their
        /// parents' lists. Returns true when anything needs pushing.
        /// </summary>
        public bool ParseSyncRequestProjectsResult(ref IList<Project> projectsCloud, DALServiceManager dALServiceManager = null)
        {
            if (dALServiceManager == null)
            {
                dALServiceManager = new DALServiceManager();
            }

            bool isLoggedIn = (User != null && !User.IsAnonymous && !string.IsNullOrEmpty(User.CompanyUUID));
            bool ret = false;

            if (projectsCloud != null && projectsCloud.Count > 0)
            {
                IList<Project> filteredProjectsCloud = new List<Project>();

                foreach (Project projectCloud in projectsCloud)
                {
                    // ALREADY_SYNC_ALL projects are dropped from the response entirely.
                    if (projectCloud.SyncStatus == SyncStatusType.ALREADY_SYNC_ALL)
                    {
                        continue;
                    }

                    if (projectCloud.SyncStatus == SyncStatusType.PUSH_ALL)
                    {
                        // PUSH_ALL puts the whole stored project in place of the cloud one; it is
                        // used as GetProjectByUUID returns it, so the project must exist locally.
                        Project projectPushAllItem = dALServiceManager.GetProjectByUUID(projectCloud.UUID);
                        projectPushAllItem.SyncStatus = SyncStatusType.PUSH_ALL;
                        filteredProjectsCloud.Add(projectPushAllItem);

                        ret = true;
                        continue;
                    }

                    // ret goes by ref into every exchange call, so one push anywhere in the tree
                    // sets it.
                    Project projectDB = ExchangeInfoBetweenCloudAndDB(projectCloud, ref ret, isLoggedIn, dALServiceManager);
                    // Missing projects, and deleted ones for signed-out users, are dropped along
                    // with their sections; logged-in users keep deleted projects.
                    if (projectDB == null || (projectDB.IsDeleted && !isLoggedIn))
                    {
                        continue;
                    }

                    // The cloud object, not the DB one, goes to the response; for PUSH the
                    // exchange has already filled it with local values.
                    filteredProjectsCloud.Add(projectCloud);

                    IList<Section> sectionsCloud = projectCloud.Sections;
                    if (sectionsCloud != null && sectionsCloud.Count > 0)
                    {
                        IList<Section> filteredSectionsCloud = new List<Section>();

                        foreach (Section sectionCloud in sectionsCloud)
                        {
                            if (sectionCloud.SyncStatus == SyncStatusType.ALREADY_SYNC_ALL)
                            {
                                continue;
                            }

                            if (sectionCloud.SyncStatus == SyncStatusType.PUSH_ALL)
                            {
                                // Same PUSH_ALL rule as for projects: the stored section must
                                // exist.
                                Section sectionAllPushItem = dALServiceManager.GetSectionByUUID(sectionCloud.UUID);
                                sectionAllPushItem.SyncStatus = sectionCloud.SyncStatus;
                                filteredSectionsCloud.Add(sectionAllPushItem);

                                ret = true;
                                continue;
                            }

                            Section sectionDB = ExchangeInfoBetweenCloudAndDB(sectionCloud, projectDB, ref ret, isLoggedIn, dALServiceManager);
                            if (sectionDB == null || (sectionDB.IsDeleted && !isLoggedIn))
                            {
                                continue;
                            }

                            filteredSectionsCloud.Add(sectionCloud);

                            IList<Sensor> sensorsCloud = sectionCloud.Sensors;
                            if (sensorsCloud != null && sensorsCloud.Count > 0)
                            {
                                IList<Sensor> filteredSensorsCloud = new List<Sensor>();
                                foreach (Sensor sensorCloud in sensorsCloud)
                                {
                                    // Sensors have no ALREADY_SYNC_ALL or PUSH_ALL shortcut; each
                                    // one goes through the exchange.
                                    Sensor sensorDB = ExchangeInfoBetweenCloudAndDB(sensorCloud, sectionDB, ref ret, isLoggedIn, dALServiceManager);
                                    if (sensorDB == null || (sensorDB.IsDeleted && !isLoggedIn))
                                    {
                                        continue;
                                    }
                                    filteredSensorsCloud.Add(sensorCloud);
                                }
                                // The section's own list is cleared and refilled rather than
                                // replaced, so the section keeps the same list instance.
                                sectionCloud.Sensors.Clear();
                                if (filteredSensorsCloud.Any())
                                {
                                    foreach (var sensor in filteredSensorsCloud)
                                    {
                                        sectionCloud.Sensors.Add(sensor);
                                    }
                                }

                            }

                            //handle the sensors which are inheriting the mix and threshold from the section's settings.
                            if (sectionCloud.SyncStatus == SyncStatusType.PULL)
                            {
                                // Covers every stored sensor of the section, including ones absent
                                // from this reply, so a change to Section_Mix or Section_Threshold
                                // reaches them; deleted sensors are only updated for a logged-in
                                // user.
                                if (sectionDB != null && sectionDB.Sensors.Any())
                                {
                                    foreach (Sensor sensorDB in sectionDB.Sensors)
                                    {
                                        if (sensorDB != null && (sensorDB.IsDeleted == false || isLoggedIn)) {


                                            if (sensorDB.Mix_Inheritance.Equals("1"))
                                            {
                                                ConcreteMix mix = null;
                                                if (!string.IsNullOrEmpty(sectionDB.Section_Mix))
                                                {
                                                    mix = dALServiceManager.GetMixByUUID(sectionDB.Section_Mix);
                                                }
                                                sensorDB.Mix = mix;

                                            }

                                            if (sensorDB.Threshold_Inheritance.Equals("1"))
                                            {
                                                ParameterThreshold threshold = null;
                                                if (!string.IsNullOrEmpty(sectionDB.Section_Threshold))
                                                {
                                                    threshold = dALServiceManager.GetThresholdByUUID(sectionDB.Section_Threshold);
                                                }
                                                sensorDB.Threshold = threshold;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Sections are cleared and refilled in place, as sensors are above.
                        projectCloud.Sections.Clear();
                        if (filteredSectionsCloud.Any())
                        {
                            
                            foreach (var section in filteredSectionsCloud)
                            {
                                projectCloud.Sections.Add(section);
                            }
                        }
                    }
                }

                // Only here is the caller's list replaced; with a null or empty input the ref
                // keeps its original value.
                projectsCloud = filteredProjectsCloud;
            }
            
            return ret;
        }

        // response from back-end for sync request
        SyncResponse ParseSyncRequestResult(SyncRequestResult data, DALServiceManager dALServiceManager = null)
        {
            if (dALServiceManager == null)
            {
                dALServiceManager = new DALServiceManager();
            }

            bool hasPushItem = false;
            IList<Project> projectsCloud = data.ProjectsDiff;
            IList<ParameterThreshold> thresholdsCloud = data.ThresholdsDiff;
            // Mixes are taken from the reply only for the SmartResponse app type; for others
            // mixesCloud stays null and the response carries no mixes.
            IList<ConcreteMix> mixesCloud = (GlobalValues.App == AppType.SmartResponse) ? (data.MixesDiff) : null;
            IList<ConcreteMix> approvedMixesCloud = data.ApprovedMixes;

            // The lock spans start, merge and commit or rollback.
            lock (ThreadResourceManager.DBLocker)
            {
            try
            {
                dALServiceManager.StartTransaction();

                // Thresholds first, mixes second, projects last, so threshold and mix lookups made
                // while merging sensors can see entries that arrived in this same reply.
                hasPushItem = ParseSyncRequestThresholdsResult(thresholdsCloud, dALServiceManager);

                if (GlobalValues.App == AppType.SmartResponse)
                {
                    // The parse call sits left of || so it always runs; with hasPushItem on the
                    // left it would be skipped whenever thresholds already needed a push.
                    hasPushItem = ParseSyncRequestMixesResult(mixesCloud, approvedMixesCloud, dALServiceManager) || hasPushItem;
                }

                hasPushItem = ParseSyncRequestProjectsResult(ref projectsCloud, dALServiceManager) || hasPushItem;

                dALServiceManager.CommitTransaction();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);

                dALServiceManager.CancelTransaction();
                // Unlike the producer merge, a failure is rethrown after rollback, so the calling
                // sync method's catch blocks report it.
                throw;
            }
            }

            if (!hasPushItem)
            {
                // Null tells SyncProjectsAsync there is nothing to send back in this round.
                return null;
            }

            // Carries the filtered projects plus the threshold and mix lists, whose items were
            // updated during the merge.
            return new SyncResponse(projectsCloud, mixesCloud, thresholdsCloud);
        }

        async Task<string> SendSyncResponseAsync(SyncResponse body, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // Chooses the response endpoint by app type; every app type other than SmartResponse
            // uses the BR endpoint.
            if (GlobalValues.App == AppType.SmartResponse)
            {
                return await SyncApiService.SendSyncSRResponse(body, cancellationToken);
            }

            return await SyncApiService.SendSyncBRResponse(body, cancellationToken);
        }

        async Task<SyncRequestResult> SendSyncRequestAsync(DALServiceManager dALServiceManager = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // The body holds everything the DAL reports as due for sync for the current User.
            SyncRequest body = GetSyncRequestBody(dALServiceManager);
            if (body == null)
            {
                return null;
            }

            string t = JsonConvert.SerializeObject(body);
            System.Diagnostics.Debug.WriteLine(t);
            // The serialized text only goes to the debug output; the body object is what is sent.
            return await SendSyncRequestWithBodyAsync(body, cancellationToken);
        }
        
        async Task<SyncRequestResult> SendSyncRequestWithProjectUUIDAsync(string projectUUID, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // Single-project body; the cancellation token defaults to none when the caller gives
            // none.
            SyncRequest body = GetSyncRequestBodyWithProjectUUID(projectUUID);
            string t = JsonConvert.SerializeObject(body);
            System.Diagnostics.Debug.WriteLine(t);
            return await SendSyncRequestWithBodyAsync(body, cancellationToken);
        }
        
        async Task<SyncRequestResult> SendSyncRequestWithMixUUIDAsync(string mixUUID, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // Single-mix body, sent the same way as the project variant.
            SyncRequest body = GetSyncRequestBodyWithMixUUID(mixUUID);
            string t = JsonConvert.SerializeObject(body);
            System.Diagnostics.Debug.WriteLine(t);
            return await SendSyncRequestWithBodyAsync(body, cancellationToken);
        }
        
        SyncRequest GetSyncRequestBody(DALServiceManager dALServiceManager = null)
        {
            if (dALServiceManager == null)
            {
                dALServiceManager = new DALServiceManager();
            }

            IList<Project> projects;
            IList<ParameterThreshold> thresholds;
            IList<ConcreteMix> mixes;

            lock (ThreadResourceManager.DBLocker)
            {
                // Read under DBLocker; any of the three lists can be null through ?., and mixes
                // are null outside SmartResponse.
                projects = dALServiceManager.GetSyncProjects(User)?.ToList();
                thresholds = dALServiceManager.GetSyncThresholds(User)?.ToList();
                mixes = (GlobalValues.App == AppType.SmartResponse) ? dALServiceManager.GetSyncMixes(User)?.ToList() : null;
            }
            return new SyncRequest(projects, mixes, thresholds);
        }

        SyncRequest GetSyncRequestBodyWithProjectUUID(string projectUUID)
        {
            // The body names only the project UUID with EditedAt 0; thresholds are empty, and
            // mixes are an empty list for SmartResponse and null otherwise.
            IList<Project> projects = new List<Project>();
            projects.Add(new Project
            {
                UUID = projectUUID,
                EditedAt = 0
            });
            IList<ParameterThreshold> thresholds = new List<ParameterThreshold>();
            IList<ConcreteMix> mixes = (GlobalValues.App == AppType.SmartResponse) ? new List<ConcreteMix>() : null;
            return new SyncRequest(projects, mixes, thresholds);
        }

        SyncRequest GetSyncRequestBodyWithMixUUID(string mixUUID)
        {
            IList<Project> projects = new List<Project>();
            IList<ParameterThreshold> thresholds = new List<ParameterThreshold>();
            // The mix list is created whatever the app type, unlike in the project variant.
            IList<ConcreteMix> mixes = new List<ConcreteMix>();
            mixes.Add(new ConcreteMix
            {
                UUID = mixUUID,
                EditedAt = 0
            });
            return new SyncRequest(projects, mixes, thresholds);
        }

        async Task<SyncRequestResult> SendSyncRequestWithBodyAsync(SyncRequest body, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // Request endpoint by app type; every app type other than SmartResponse uses the BR
            // endpoint.
            if (GlobalValues.App == AppType.SmartResponse)
            {
                return await SyncApiService.SendSyncSRRequest(body, cancellationToken);
            }

            return await SyncApiService.SendSyncBRRequest(body, cancellationToken);
        }

        public async Task<object> TransferRequestToBackend(SyncTransferRequest request, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // Forwards a transfer request to the endpoint for the app type and returns its reply;
            // any other app type, or any error, yields null, and API failures use the generic
            // error text instead of all_sync_failed.
            try
            {
                if(GlobalValues.App == AppType.SmartResponse)
                {
                    return await SyncApiService.SendTransferSRRequest(request, cancellationToken);
                }
                else if(GlobalValues.App == AppType.SmartCast)
                {
                    return await SyncApiService.SendTransferSCRequest(request, cancellationToken);
                }
            }
            catch (InvalidTokenException)
            {
                MessagingCenter.Send<object, object>(this, "invalid_token", null);
                return null;
            }
            catch (ApiException apiException)
            {
                MessagingCenter.Send<object, Message>(this, "message", new Message { Text = StringService.GetLocalizedString("all_generic_errormsg"), Code = (int)apiException.StatusCode, Type = MessageType.Error });
                return null;
            }
            catch (Exception ex)
            {
                if (!(ex is System.OperationCanceledException))
                {
                    Logger.Debug(ex);
                }
                return null;
            }

            // Reached only when the app type is neither SmartResponse nor SmartCast.
            return null;
        }


        #endregion

        /// <summary>
        /// Picks the producer endpoint in SendSyncProducerRequest: LogoOnly and MixesOnly each have
        /// their own, while All and ProducersOnly share the general producers endpoint.
        /// </summary>
        public enum SyncProducerScope
        {
            All,
            ProducersOnly,
            LogoOnly,
            MixesOnly,

            // Names the callers use: every producer (the default scope), and a single producer
            // synced in full.
            ALLPRODUCERS = All,
            One = ProducersOnly
        }
    }
}
