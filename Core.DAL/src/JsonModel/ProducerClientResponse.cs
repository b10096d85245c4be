/*
 * Describes the shape of a JSON reply with a "company" object, read only for its "name", and a
 * "projects" list that maps straight onto Project entities.
 */
using Core.DAL.DBModel;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Core.DAL.JsonModel
{
    public class ProducerClientResponse
    {
        [JsonProperty("company")]
        public ProducerClientCompany Company { get; set; }

        [JsonProperty("projects")]
        public IList<Project> Projects { get; set; }
    }
    public class ProducerClientCompany
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }


}
