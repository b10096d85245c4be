namespace Core.BLE.Enum
{
    /// <summary>
    /// Reasons a sensor log download ended without a normal result.
    /// </summary>
    public enum DownloadResponseType
    {
        BAD_DATA,
        INCOMPLETE_DOWNLOAD,
        CANCELLATION_NOT_REQUESTED,
        /// <summary>
        /// The whole log was read; added last so the values above keep their numbers.
        /// </summary>
        Complete
    }
}
