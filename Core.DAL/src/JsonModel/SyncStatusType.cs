using Core.DAL.DBModel;
using System.Linq;

namespace Core.DAL.JsonModel
{
    /// <summary>
    /// Order matters if values are serialized by index; append new members at the end instead of
    /// inserting.
    /// </summary>
    public enum SyncStatusType
    {
        // Returned when download shall be started due client datetime is older than backend datetime
        PULL,

        // Returned when upload shall be started due client datetime is newer than backend datetime
        PUSH,

        // Returned when both client and backend datetime are the same
        ALREADY_SYNC,

        // Command for sending all modified or created records to the backend due client datetime is the same or newer than backend datetime
        PUSH_ALL,

        // Command for sending all records from the backend due client datetime is the same or older than backend datetime
        PULL_ALL,

        // Command for sending all records to and from the backend due client datetime is the same
        ALREADY_SYNC_ALL,
    }
}
