using Newtonsoft.Json;

namespace SmartRock.Models
{
    /// <summary>
    /// One client company of a producer, as listed by the producer-clients endpoint.
    /// </summary>
    public class ProducerClients
    {
        [JsonProperty("uuid")]
        public string UUID { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
