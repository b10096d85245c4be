/*
 * Callback signature that reports a sensor ID and whether its data download succeeded.
 */
namespace Core.UI.SyncTasks
{
    public delegate void OnSensorDataDownloadCompleteHandler(string sensorId , bool isSuccessful);

}
