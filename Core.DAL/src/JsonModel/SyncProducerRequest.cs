/*
 * Builds the producer sync payload. Each Producer becomes a SyncRequestProducer that carries its
 * plant and mix hashes, and the list is written under "producers". SyncProducerRequestResult reads
 * the reply's "producers_diff" back as full Producer entities.
 */
using Core.DAL.DBModel;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Core.DAL.JsonModel
{
    public class SyncProducerRequest
    {
        [JsonProperty("producers")]
        public IList<SyncRequestProducer> Producers { get; set; } = new List<SyncRequestProducer>();

        public SyncProducerRequest(IList<Producer> requestProducers)
        {
            // With null or empty input, Producers keeps the empty list from its initializer, so
            // "producers" is written as [].
            if (requestProducers != null && requestProducers.Count > 0)
            {
                foreach (Producer producer in requestProducers)
                {
                    SyncRequestProducer syncProducer = new SyncRequestProducer(producer);

                    Producers.Add(syncProducer);
                }
            }
        }
    }
    public class SyncProducerRequestResult
    {
        [JsonProperty("producers_diff")]
        public IList<Producer> ProducersDiff { get; set; }
    }
}
