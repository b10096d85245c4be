/*
 * Holds a request body listing project UUIDs under "projects", and the data and edit pair that
 * each sensor payload carries as its sync status.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Core.DAL.JsonModel
{
    #region Request

    public class SyncTransferRequest
    {
        [JsonProperty("projects")] public IList<string> Projectsuuid { get; set; }
    }

    #endregion

    #region Response

    public class SyncStatus
    {
        [JsonProperty("data")] public int Data { get; set; }
        [JsonProperty("edit")] public int Edit { get; set; }
    }

    #endregion
}
