/*
 * Stands in for the cloud sync API in tests. It records the last request or response object passed
 * to each send method in public fields and answers with preset results. Each SR, SC and producer
 * request first checks the caller's token against the one from the authentication manager. SR and
 * SC requests can simulate paging: the shared continueCount and returnCount walk through a preset
 * result list, flagging HasMore until the last page. Transfer, company and BR operations are not
 * supported.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.DAL.APICloudServices;
using Core.DAL.JsonModel;
using Core.Utility;
using Core.Utility.Exceptions;
using System.Net.Http;
using System.Threading;

namespace Core.DAL.APICloudServices.Mock
{
    public class ImpSyncMockApi : ISyncApi
    {
        /// <summary>
        /// Each of these fields holds the last argument passed to its send method. A later call
        /// overwrites it, so a test can check what the code under test sent.
        /// </summary>
        public SyncRequest SendSyncSRRequestData;
        public SyncResponse SendSyncSRResponseData;

        public SyncRequest SendSyncSCRequestData;
        public SyncResponse SendSyncSCResponseData;

        public SyncProducerRequest SendSyncSCProducerRequestData;
        public SyncResponse SendSyncSCProducerResponseData;

        public SyncRequestResult SyncRequestResultSR { get; set; }
        public SyncRequestResult SyncRequestResultSC { get; set; }
        public SyncProducerRequestResult SyncRequestResultSCProducer { get; set; }

        /// <summary>
        /// When set, these lists take precedence over the single results above and supply the pages
        /// for the continuation branch.
        /// </summary>
        public List<SyncRequestResult> SyncRequestResultSRList { get; set; }
        public List<SyncRequestResult> SyncRequestResultSCList { get; set; }

        public List<SyncProducerRequestResult> SyncRequestResultSCProducerList { get; set; }

        /// <summary>
        /// continueCount is how many more pages to return with HasMore true. returnCount is the
        /// list index of the next page. SR and SC requests share both counters.
        /// </summary>
        public int continueCount = 0;
        public int returnCount = 0;

        /// <summary>
        /// Must be assigned before any request method is called, since validateToken reads its
        /// AccessToken.
        /// </summary>
        public Token userToken { get; set; }

        public async Task validateToken()
        {
            var iCloudAuthenticationServiceManager = ServiceLocator.GetService<ICloudAuthenticationServiceManager>();
            var token = await iCloudAuthenticationServiceManager.GetToken();
            // Only the access token strings are compared. On a mismatch the exception is thrown
            // before the request data is recorded.
            if (token.AccessToken != userToken.AccessToken)
            {
                throw new InvalidTokenException();
            }
        }

        public async Task<SyncRequestResult> SendSyncSRRequest(SyncRequest data, CancellationToken cancellationToken = default(CancellationToken))
        {
            await validateToken();
            // Final-page branch. For example, with three list entries, continueCount 2 and
            // returnCount 0, the calls return entries 0 and 1 with HasMore true, then entry 2 here
            // with HasMore false.
            if (continueCount == 0)
            {
                SendSyncSRRequestData = data;
                // The list entry at returnCount is used even after the counters have advanced, and
                // returnCount is never reset between calls.
                if (SyncRequestResultSRList != null)
                {
                    SyncRequestResultSRList[returnCount].HasMore = false;
                    return SyncRequestResultSRList[returnCount];
                }
                else
                {
                    SyncRequestResultSR.HasMore = false;
                    return SyncRequestResultSR;
                }

            }
            else
            {
                SendSyncSRRequestData = data;
                // This branch always reads the list, so SyncRequestResultSRList must be set
                // whenever continueCount is above zero.
                var temp = SyncRequestResultSRList[returnCount];
                temp.HasMore = true;
                returnCount += 1;
                continueCount -= 1;
                return temp;
            }
        }

        /// <summary>
        /// No token check here. It records the response and returns the literal text "null", not a
        /// null reference.
        /// </summary>
        public async Task<string> SendSyncSRResponse(SyncResponse data, CancellationToken cancellationToken = default(CancellationToken))
        {
            SendSyncSRResponseData = data;
            return "null";
        }

        public async Task<SyncRequestResult> SendSyncSCRequest(SyncRequest data, CancellationToken cancellationToken = default(CancellationToken))
        {
            await validateToken();
            // This mirrors the SR logic on the SC fields. Because the counters are shared, mixing
            // SR and SC calls uses up the same page budget.
            if (continueCount == 0)
            {
                SendSyncSCRequestData = data;
                if (SyncRequestResultSCList != null)
                {
                    SyncRequestResultSCList[returnCount].HasMore = false;
                    return SyncRequestResultSCList[returnCount];
                }
                else
                {
                    SyncRequestResultSC.HasMore = false;
                    return SyncRequestResultSC;
                }
            }
            else
            {
                SendSyncSCRequestData = data;
                var temp = SyncRequestResultSCList[returnCount];
                temp.HasMore = true;
                returnCount += 1;
                continueCount -= 1;
                return temp;
            }
        }

        public async Task<string> SendSyncSCResponse(SyncResponse data, CancellationToken cancellationToken = default(CancellationToken))
        {
            SendSyncSCResponseData = data;
            return "null";
        }

        private ISyncApi _iSyncApiImplementation;

        public Task<string> SendSyncAllProducersRequest(CancellationToken cancellationToken = default(CancellationToken))
        {
            return _iSyncApiImplementation.SendSyncAllProducersRequest(cancellationToken);
        }

        public async Task<SyncProducerRequestResult> SendSyncProducersRequest(SyncProducerRequest data, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The three producer requests share one recorded field and one preset result, and they
            // do no paging.
            await validateToken();

            SendSyncSCProducerRequestData = data;
            return SyncRequestResultSCProducer;

        }

        public async Task<SyncProducerRequestResult> SendSyncProducerMixesRequest(SyncProducerRequest data, CancellationToken cancellationToken = default(CancellationToken))
        {
            await validateToken();

            SendSyncSCProducerRequestData = data;
            return SyncRequestResultSCProducer;

        }

        public async Task<SyncProducerRequestResult> SendSyncProducerLogoRequest(SyncProducerRequest data, CancellationToken cancellationToken = default(CancellationToken))
        {
            await validateToken();

            SendSyncSCProducerRequestData = data;
            return SyncRequestResultSCProducer;

        }

        public Task<string> SendTransferSRRequest(SyncTransferRequest data, CancellationToken cancellationToken = default(CancellationToken))
        {
            // These methods are not async, so the exception is thrown at the call itself rather
            // than inside a returned task.
            throw new NotSupportedException();
        }

        public Task<string> SendTransferSCRequest(SyncTransferRequest data, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        public Task<SyncRequestResult> SendSyncSRRequestForCompany(SyncRequest body, string uuid, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task<SyncRequestResult> SendSyncBRRequest(SyncRequest data, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        public Task<string> SendSyncBRResponse(SyncResponse data, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }
    }
}
