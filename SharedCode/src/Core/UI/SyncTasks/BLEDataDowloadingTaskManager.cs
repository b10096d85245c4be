/*
 * Downloads logged readings from a BLE sensor, either through a booster interface or directly
 * through GTBLEManager, and merges them into the stored Sensor record.
 * DownloadDataAndSaveToBDAsync marks the sensor UUID as busy and runs connection and read retries
 * on a background task under a shared, linked cancellation source. It then hands the received data
 * to UpdateSensorData, or to SaveSegmentedData when the download stopped early; every exit inside
 * that task goes through OnSensorDownloadComplete, which clears the busy mark and calls the
 * registered handler. UpdateSensorData rejects data whose starting index or counts disagree with
 * the database, appends new readings, refreshes metadata, start time and end-of-life estimate, and
 * commits. Rejections and anomalies are reported as MessagingCenter warnings and Sentry events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Core.Authentication.Model;
using Core.BLE;
using Core.BLE.Enum;
using Core.BLE.Models;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Extentions;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using Sentry;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.UI.SyncTasks
{
    /// <summary>
    /// All state is static, so the cancellation source, the busy list and the completion handler
    /// are shared by every caller and every concurrent download.
    /// </summary>
    public class BLEDataDowloadingTaskManager
    {
        private static GTBLEManager gtBLEManagerInstance = GTBLEManager.Instance();
        /// <summary>
        /// Replaced at the start of each background download; CancelToken and CancelConnectSensor
        /// act on whichever source the field holds at that moment.
        /// </summary>
        private static CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// UUIDs of sensors with a download in flight; an entry is added before the background task
        /// starts and removed in OnSensorDownloadComplete.
        /// </summary>
        private static ArrayList SensorsDownloadingList = new ArrayList();
        /// <summary>
        /// A single handler slot: setting a new one replaces the previous handler rather than
        /// adding to it.
        /// </summary>
        private static OnSensorDataDownloadCompleteHandler _onSensorDataDownloadCompleteHandler;
        /// <summary>
        /// Cancelling the shared source also cancels any later source linked to it, and the
        /// download loops check that token between attempts.
        /// </summary>
        public static void CancelToken()
        {
            _cancellationTokenSource?.Cancel();
        }
        /// <summary>
        /// Besides the token, this asks the BLE manager to abort a connection attempt in progress,
        /// which the token alone may not interrupt.
        /// </summary>
        public static void CancelConnectSensor()
        {
            _cancellationTokenSource?.Cancel();
            gtBLEManagerInstance?.CancelConnectSensor();
        }

        /// <summary>
        /// Passing null clears the handler, since it is invoked with a null-conditional call.
        /// </summary>
        public static void SetOnSensorDataDownloadCompleteHandler(OnSensorDataDownloadCompleteHandler sensorDataDownloadCompleteHandler)
        {
            _onSensorDataDownloadCompleteHandler = sensorDataDownloadCompleteHandler;
        }

        /// <summary>
        /// Returns its isSuccessful argument unchanged, so callers can clear the busy mark, notify
        /// the handler and produce the task result in one return statement.
        /// </summary>
        public static bool OnSensorDownloadComplete(string sensorUUID, bool isSuccessful)
        {
            if (SensorsDownloadingList.Contains(sensorUUID))
            {
                SensorsDownloadingList.Remove(sensorUUID);
            }

            _onSensorDataDownloadCompleteHandler?.Invoke(sensorUUID, isSuccessful);
            return isSuccessful;
        }
        /// <summary>
        /// True while a download for this UUID has been started and has not yet reached
        /// OnSensorDownloadComplete.
        /// </summary>
        public static bool SensorDataDownloadInProgress(string sensorUUID)
        {
            return SensorsDownloadingList.Contains(sensorUUID);
        }
        /// <summary>
        /// Returns false without any download when the manager or device is null or this UUID is
        /// already downloading; otherwise the result is whatever the background task reports
        /// through OnSensorDownloadComplete. The booster path is taken whenever
        /// boosterManagerInterface is non-null, and it then needs macAddress.
        /// </summary>
        public static async Task<bool> DownloadDataAndSaveToBDAsync(string sensorUUID, SmartSensorDevice device, BoosterManagerInterface boosterManagerInterface = null, string macAddress="", Dictionary<string, string> characteristics = null)
        {
            DALServiceManager sharedDALSM = new DALServiceManager("Production");
            Sensor sensor = sharedDALSM.GetSensorByUUID(sensorUUID);
            // The number of readings already stored is the starting index sent to the sensor, so
            // only readings after it are requested; a missing sensor or list gives 0, which asks
            // for everything.
            int sensorDataCount = sensor?.TemperaturesData?.Count ?? 0;



            // This early exit happens before the UUID is added to the busy list, so nothing has to
            // be removed.
            if (gtBLEManagerInstance == null || device == null)
            { 
                return false;
            }


            if (SensorDataDownloadInProgress(sensorUUID))
            {
                return false;
            }
            // Marked busy before the background task is queued, so a second call for the same UUID
            // made meanwhile is refused by the check above.
            SensorsDownloadingList.Add(sensorUUID);
            return (bool)await TaskManager.StartBackgroundTask(async token => {
                try
                {
                    CancellationToken backgroundToken = token.Value;
                    // A missing or already cancelled shared source is replaced by one tied only to
                    // the background task's token; otherwise the new source is linked to both, so
                    // a cancel on the earlier source also reaches this download.
                    if (_cancellationTokenSource == null || _cancellationTokenSource.IsCancellationRequested)
                    {
                        _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(backgroundToken);
                    }
                    else
                    {
                        _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(_cancellationTokenSource.Token, backgroundToken);
                    }
                }
                catch (Exception ex)
                {
                    // If linking fails, a plain unlinked source is used so the code below still
                    // has a token, but the background token no longer cancels it.
                    _cancellationTokenSource = new CancellationTokenSource();
                    Logger.Debug(ex);
                }

                // Read once here; the connect, download and save calls below all observe this same
                // token.
                CancellationToken newCancellationToken = _cancellationTokenSource.Token;

                int ConnectionTryCount = 0;
                int ReadingTryCount = 0;  
                try
                {
                    bool connected = false;
                    // The counter starts at 0 and the test is <= 5, so up to six connection
                    // attempts are made; the loop also ends as soon as a connection succeeds.
                    while (!connected && ConnectionTryCount <= 5)
                    {
                        bool dataDownloadWasSuccessful = false;
                        if (boosterManagerInterface!=null){
                            // Colons are stripped before ConvertToRawMacAddress, so "AA:BB:CC"
                            // becomes "AABBCC" first.
                            string rawMacAddress = macAddress.Replace(":", "").ConvertToRawMacAddress();
                            connected = await boosterManagerInterface.ConnectSensor(rawMacAddress, newCancellationToken);
                            if (connected)
                            {
                                // In the booster path the download is attempted once per
                                // connection: success saves, and any failure returns false without
                                // another try.
                                dataDownloadWasSuccessful = await boosterManagerInterface.DownloadSensorData((ushort)sensorDataCount, newCancellationToken, characteristics);
                                if (dataDownloadWasSuccessful)
                                {
                                    bool saveCompleteDownload = await UpdateSensorData(sensorUUID, device);
                                    return OnSensorDownloadComplete(sensorUUID, saveCompleteDownload);
                                }
                                else
                                {
                                    if (newCancellationToken.IsCancellationRequested)
                                    {
                                        Logger.Debug("Connection cancelled");
                                    } 
                                    return OnSensorDownloadComplete(sensorUUID, false);
                                }
                            }
                            else if (newCancellationToken.IsCancellationRequested)
                            {
                                Logger.Debug("Connection cancelled");
                                return OnSensorDownloadComplete(sensorUUID, false);
                            } else
                            {
                                Logger.Debug("Failed On Connecting, Retry " + ConnectionTryCount.ToString());
                            }
                        } 
                        else
                        {
                            // Direct path: the device is connected through GTBLEManager with
                            // default connection parameters, and reads then go through its
                            // CurrentSensor.
                            connected = await gtBLEManagerInstance.ConnectToDeviceAsync(device, default(ConnectParameters), newCancellationToken);
                            if (connected)
                            {
                                dataDownloadWasSuccessful = false;
                                // ReadingTryCount is never reset, so at most six reads are
                                // attempted in total; once connected the outer loop ends even if
                                // all reads fail, because connected stays true.
                                while (!dataDownloadWasSuccessful && ReadingTryCount <= 5)
                                {
                                    dataDownloadWasSuccessful = await gtBLEManagerInstance.CurrentSensor.ReadSensorDataAsync((ushort)sensorDataCount, newCancellationToken, characteristics);
                                    if (GlobalValues.App == AppType.EvraVel)
                                    {
                                        // For EvraVel apps, a read only succeeds when temperature
                                        // and humidity counts match.
                                        dataDownloadWasSuccessful = dataDownloadWasSuccessful && device.Data.Count == device.DataHumidity.Count;
                                    }
                                    if (dataDownloadWasSuccessful)
                                    {
                                        bool saveCompleteDownload = await UpdateSensorData(sensorUUID, device);
                                        return OnSensorDownloadComplete(sensorUUID, saveCompleteDownload);
                                    }
                                    else
                                    {
                                        if (newCancellationToken.IsCancellationRequested)
                                        {
                                            Logger.Debug("Connection cancelled");
                                            return OnSensorDownloadComplete(sensorUUID, false);
                                        }
                                        Logger.Debug("Failed On Read Data, Retry " + ReadingTryCount.ToString());
                                        // A failed read that was not cancelled simply retries on
                                        // the same connection without reconnecting.
                                        ReadingTryCount++;
                                    }
                                }
                            }
                            else
                            {
                                if (newCancellationToken.IsCancellationRequested)
                                {
                                    Logger.Debug("Connection cancelled");
                                    return OnSensorDownloadComplete(sensorUUID, false);
                                } else
                                {
                                    Logger.Debug("Failed On Connecting, Retry " + ConnectionTryCount.ToString());
                                }
                            }
                        }
                        
                        // Reached after a failed connection that was not cancelled, and after the
                        // direct path's read loop gives up.
                        ConnectionTryCount++;
                    }

                    // Partial data is only kept when the device did not record a Complete download
                    // response.
                    if (!device.DownloadResponse.ContainsKey(DownloadResponseType.Complete))
                    {

                        // When the direct path connected but every read failed, ReadingTryCount
                        // ends at 6, so whatever the device gathered before failing is saved as a
                        // segment.
                        if (ReadingTryCount >= 5 || ConnectionTryCount == 5)
                        {
                            bool segmentDataWasSaved = await SaveSegmentedData(sensorUUID, device);
                            return OnSensorDownloadComplete(sensorUUID, segmentDataWasSaved);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex);
                }
                // Exceptions from connecting, reading or saving end up here, so the busy mark is
                // still cleared and the handler still sees a failure.
                return OnSensorDownloadComplete(sensorUUID, false);
            }, null, 120L);
        }


        /// <summary>Saves the segmented data.</summary>
        /// <param name="sensorUUID">The sensor UUID.</param>
        /// <param name="device">device</param>
        public static async Task<bool> SaveSegmentedData(string sensorUUID, SmartSensorDevice device)
        {
            // With nothing downloaded there is nothing to rebuild, so false is returned and the
            // database is not touched.
            if (device.DownloadCount > 0)
            {
                // Rebuilds the device's reading lists from the raw log records gathered so far,
                // before UpdateSensorData merges them like a full download.
                device.CalculateDataFromLogData();
                string deviceUUID = ServiceLocator.GetService<IDeviceInformation>().DeviceUUID;
                DiagnosticTool.LogEvent("AIDetectPourtingTimeTaskManager", "Saving Segmented download", new Dictionary<string, string>
                {
                    { "uuid", sensorUUID },
                    { "name", device.SensorName },
                    { "Device DownloadCount", device.DownloadCount.ToString() },
                    { "device_uuid", deviceUUID }
                });
                return await UpdateSensorData(sensorUUID, device);
            }

            return false;
        }

        /// <summary>
        /// Merges the device's readings into the stored sensor and returns the commit result. It
        /// returns false without committing when the starting index does not match the stored
        /// count, when EvraVel counts disagree, or when duplication is detected. It also returns
        /// false after committing a partial download.
        /// </summary>
        private static async Task<bool> UpdateSensorData(string sensorUUID, SmartSensorDevice deviceWithData)
        {
            float positionLatitude = 0;
            float positionLongitude = 0;
            Position location = null;
            try
            {
                // A location failure is only logged; the coordinates stay 0 and the project
                // position is left unchanged because location stays null or is ignored below.
                location = await GPS.GetCurrentLocation();
                if (location != null)
                {
                    positionLatitude = (float)location.Latitude;
                    positionLongitude = (float)location.Longitude;
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

            // A fresh manager is created here, so the load, Update calls and CommitTransaction
            // below all go through this one instance.
            DALServiceManager dalManager = new DALServiceManager("Production");

            // update data
            Sensor sensor = dalManager.GetSensorByUUID(sensorUUID);
            Section section = sensor?.Section;
            Project project = section?.Project;
            if(sensor != null)
            {
                // Stored readings with no start time point to inconsistent data; it is reported to
                // Sentry and the merge still goes on.
                if((sensor.TemperaturesData?.Count > 0 || sensor.HumiditiesData?.Count > 0) && sensor.StartTimeAt == 0)
                {
                    CaptureInvalidSensorData(sensorUUID, sensor);
                }
            }
            long utcTimeStamp = DateTimeTool.GetUTCDateTimeStampInSecond();
            // Sensor, section and project are passed to Update before their fields are changed
            // below; CommitTransaction at the end provides the result.
            dalManager.Update(sensor);
            dalManager.Update(section);
            dalManager.Update(project);
            bool hasNewData = false;
            // The sensor resumes from StartingLogCount, which must equal the stored count for new
            // readings to line up. For example, 120 stored readings with StartingLogCount 100 is
            // rejected, while a StartingLogCount of 0 skips this check.
            if (deviceWithData.StartingLogCount > 0 && deviceWithData.StartingLogCount != sensor.TemperaturesData.Count)
            {
                string exceptionMessage = $"Starting log count from sensor and data count from DB do not match, ignoring data\n" +
                        $"StartingLogCount {deviceWithData.StartingLogCount} ->Sensor TemperaturesData count->  {sensor.TemperaturesData?.Count}";
                Logger.Message("Starting log count from sensor and data count from DB do not match, ignoring data");
                string deviceUUID = ServiceLocator.GetService<IDeviceInformation>().DeviceUUID;
                MessagingCenter.Send<object, Message>("BLEDataDowloadingTaskManager", "message", new Message
                {
                    Type = MessageType.Warning,
                    Properties = new Dictionary<string, string>
                    {
                         { "uuid", sensorUUID },
                         { "name",  sensor.Name},
                         { "device_uuid", deviceUUID }
                    },
                    Attachment = new Exception(exceptionMessage)
                });
                captureSyncStatus(sensorUUID, deviceWithData, sensor, true, exceptionMessage, utcTimeStamp);
                return false;
            }
            // Restore the download point
            if (deviceWithData.StartingLogCount == 0)
            {
                // A starting count of 0 means the sensor sent its log from the first record, so
                // the stored series is emptied to avoid keeping the old readings twice.
                sensor.TemperaturesData?.Clear();
                sensor.HumiditiesData?.Clear();
            }

            if (deviceWithData.DeviceType == DeviceType.EvraVel)
            {
                // EvraVel data is stored in temperature/humidity pairs, so unequal counts from the
                // device end the merge before anything is appended.
                if (deviceWithData.Data?.Count != deviceWithData.DataHumidity?.Count)
                {
                    return false;
                }
            }

            // hasNewData is true when either list received at least one reading; it later decides
            // whether the sensor's DataUpdatedAt is bumped.
            int newTemperatureData = deviceWithData.Data.Count;
            int newHumidityData = 0;
            hasNewData = newTemperatureData > 0;
            if (deviceWithData.DataHumidity != null && deviceWithData.DataHumidity.Count > 0)
            {
                newHumidityData = deviceWithData.DataHumidity.Count;
                hasNewData = true;
                // Humidities are appended before the temperature duplication checks below, which
                // can still reject the download and return false without committing.
                deviceWithData.DataHumidity.ForEach(t => sensor.HumiditiesData.Add(t));
            }

            if (deviceWithData.Data?.Any() == true)
            {
                //Handle sensor duplication when app has startingLogCount and sensor has temps and sensor logcount is greater than equal to new temps + exiting temps
                if (HasCompleteDataDuplication(deviceWithData, sensor))
                {
                    // Complete duplication is tested first because it also satisfies the partial
                    // test: with LogCount 500, 500 readings received and 300 stored, 500 < 800
                    // would hold as well.
                    string exceptionMessage = HandleCompleteDataDuplication(sensorUUID, deviceWithData, sensor);
                    captureSyncStatus(sensorUUID, deviceWithData, sensor, false, exceptionMessage, utcTimeStamp);
                    return false;
                }
                else if (HasPartialDataDuplication(deviceWithData, sensor))
                {
                    // Example: LogCount 500, 300 stored and 250 received gives 550, more than the
                    // sensor holds, so some readings would be stored twice; the data is rejected.
                    string exceptionMessage = HandlePartialDataDuplication(sensorUUID, deviceWithData, sensor);
                    captureSyncStatus(sensorUUID, deviceWithData, sensor, false, exceptionMessage, utcTimeStamp);
                    return false;
                }


                if (!hasNewData)
                {   
                    string successMessage = HandleNoNewTemperatureScenario(deviceWithData, sensor, newTemperatureData, newHumidityData);
                    captureSyncStatus(sensorUUID, deviceWithData, sensor, true, successMessage, utcTimeStamp);

                }
                // Temperatures are appended only after both duplication checks have passed.
                deviceWithData.Data.ForEach(t => sensor.TemperaturesData.Add(t));
                if (deviceWithData.DeviceType == DeviceType.EvraVel)
                {
                    // EvraVel readings are stored as pairs. A temperature count that differs from
                    // the humidity count after appending means the pairs no longer line up, so
                    // nothing is committed.
                    if (sensor.TemperaturesData?.Count != sensor.HumiditiesData?.Count)
                    {
                        return HandleEvraVelScenario(sensorUUID, deviceWithData, sensor, utcTimeStamp);
                    }
                }
            }


            if (string.IsNullOrEmpty(sensor.FirmwareVersion) && !string.IsNullOrEmpty(deviceWithData.FirmwareVersion))
            {
                // Device values fill only empty database fields, with dots removed, so "1.2.3" is
                // stored as "123"; an existing value is never overwritten.
                sensor.FirmwareVersion = deviceWithData.FirmwareVersion.Replace(".", "");
            }
            if (string.IsNullOrEmpty(sensor.HardwareVersion) && !string.IsNullOrEmpty(deviceWithData.HardwareVersion))
            {
                sensor.HardwareVersion = deviceWithData.HardwareVersion.Replace(".", "");
            }
            if (string.IsNullOrEmpty(sensor.ModelNumber) && !string.IsNullOrEmpty(deviceWithData.ModelNumber))
            {
                sensor.ModelNumber = deviceWithData.ModelNumber;
            }

            // Unlike the version fields, log interval, reset and error diagnostics and battery
            // level are overwritten on every successful merge.
            sensor.LogInterval = deviceWithData.LogInterval;

            sensor.DebugResetCount = deviceWithData.ResetCount;
            sensor.DebugResetCause = deviceWithData.ResetCause;
            sensor.DebugErrorCause = deviceWithData.ErrorCause;
            sensor.BatteryLevel = (float)deviceWithData.Battery;

            //If the sensor is recording or it doesnt have a start time calculate starting time
            if (deviceWithData.SensorStatus == SensorStatus.Recording || sensor.StartTimeAt == 0 || sensor.StartTimeAt == 0)
            { 
                // Runs after the readings are appended, because the calculation counts the stored
                // temperature readings.
                HandleStartTimeCalculation(deviceWithData, sensor, utcTimeStamp);
            }
         


            if (hasNewData)
            {
                // The sensor's own DataUpdatedAt moves only when readings arrived, while the
                // section and project below are stamped on every merge that gets this far.
                sensor.DataUpdatedAt = utcTimeStamp;
            }

            sensor.EstimatedEndOfLifeDays = CalculateEstimatedEndofLife(deviceWithData, sensor);
            section.DataUpdatedAt = utcTimeStamp;
            project.DataUpdatedAt = utcTimeStamp;
            // The project position is only overwritten when a GPS fix was obtained.
            if (location != null)
            {
                project.PositionLat = positionLatitude;
                project.PositionLong = positionLongitude;
            }

            // Listeners are notified and the downloaded-sensor counter incremented before the
            // commit runs, so both happen even if the commit then fails.
            MessagingCenter.Send((object)"BLEDataDowloadingTaskManager", "i_update_data", (object)null);
            AppProperties.Instance().NumDownloadedSensors = AppProperties.Instance().NumDownloadedSensors + 1;
            if (CheckPartialDataDownloaded(deviceWithData))
            { 
                //There is no need to sent a Success info message when there is partial downloading, in the case the partial download is not unsuccesful it should still provide the data
                dalManager.CommitTransaction();
                // The partial data is kept, but the false result makes OnSensorDownloadComplete
                // report this download as unsuccessful.
                return false;
            }

            return dalManager.CommitTransaction();
        }

        /// <summary>
        /// In effect, every download that is not partial recalculates from the stored reading
        /// count, whether or not the sensor is full. A partial download recalculates from the
        /// device's total log count only when no start time is stored, and otherwise leaves the
        /// start time alone.
        /// </summary>
        private static void HandleStartTimeCalculation(SmartSensorDevice deviceWithData, Sensor sensor, long utcTimeStamp)
        {
            bool isBooster = CheckPartialDataDownloaded(deviceWithData);
            bool sensorIsFull = SensorIsFull(deviceWithData);
            bool sensorWithoutStartTime = SensorWithoutStartTime(deviceWithData, sensor);
            if (sensorIsFull && sensorWithoutStartTime && !isBooster)
            {
                CalculateSensorStartTimeOnCollected(deviceWithData, sensor, utcTimeStamp);
            }
            else if (!isBooster)
            {
                CalculateSensorStartTimeOnCollected(deviceWithData, sensor, utcTimeStamp);
            }
            else if (isBooster && sensorWithoutStartTime)
            {
                CalculateSensorStartTimeOnTotal(deviceWithData, sensor, utcTimeStamp);
                
            }
        }



        /// <summary>
        /// True only when the device's log count equals 5760 exactly.
        /// </summary>
        private static bool SensorIsFull(SmartSensorDevice deviceWithData)
        {
            return deviceWithData.LogCount == 5760;
        }

        private static bool SensorWithoutStartTime(SmartSensorDevice deviceWithData, Sensor sensor)
        {
            return sensor.StartTimeAt == 0;
        }

        /// <summary>
        /// Partial means something was downloaded but less than the device holds: LogCount 1000
        /// with DownloadCount 400 gives true, and DownloadCount 0 always gives false.
        /// </summary>
        public static bool CheckPartialDataDownloaded(SmartSensorDevice deviceWithData)
        {
            return deviceWithData.DownloadCount > 0 && deviceWithData.LogCount > deviceWithData.DownloadCount;
        }

        /// <summary>
        /// Reports the pair mismatch as a warning and to Sentry, then returns false so the caller
        /// skips the commit.
        /// </summary>
        private static bool HandleEvraVelScenario(string sensorUUID, SmartSensorDevice deviceWithData, Sensor sensor, long utcTimeStamp)
        {
            // Evravel should have equal data.
            // We should not save this data since its faulty
            string exceptionMessage = $"Integrity issue: temperature{deviceWithData.Data?.Count} -> {sensor.TemperaturesData?.Count}" +
                       $" and humidity{deviceWithData.DataHumidity?.Count} -> {sensor.HumiditiesData?.Count}";
            MessagingCenter.Send<object, Message>("BLEDataDowloadingTaskManager", "message", new Message
            {
                Type = MessageType.Warning,
                Attachment = new Exception(exceptionMessage)
            });
            captureSyncStatus(sensorUUID, deviceWithData, sensor, false, exceptionMessage, utcTimeStamp);
            return false;
        }

        /// <summary>
        /// Requires a resumed download from a sensor that supports partial downloading and already
        /// has stored readings; it fires when stored plus received readings exceed the device's
        /// LogCount.
        /// </summary>
        private static bool HasPartialDataDuplication(SmartSensorDevice deviceWithData, Sensor sensor)
        { 
            return deviceWithData.StartingLogCount > 0 && deviceWithData.SupportsPartialDownloading && deviceWithData.LogCount > 0 && sensor.TemperaturesData.Count > 0 && deviceWithData.LogCount < (deviceWithData.Data.Count + sensor.TemperaturesData.Count);
        }

        /// <summary>
        /// Fires when a resumed download received exactly LogCount readings while readings are
        /// already stored, meaning the whole log was sent again instead of the part after the
        /// starting index.
        /// </summary>
        private static bool HasCompleteDataDuplication(SmartSensorDevice deviceWithData, Sensor sensor)
        {
            return deviceWithData.StartingLogCount > 0 && deviceWithData.SupportsPartialDownloading && deviceWithData.LogCount > 0 && deviceWithData.LogCount == deviceWithData.Data.Count && sensor.TemperaturesData.Count > 0;
        }



        /// <summary>
        /// Only builds the text for the Sentry sync status; it sends nothing itself.
        /// </summary>
        private static string HandleNoNewTemperatureScenario(SmartSensorDevice deviceWithData, Sensor sensor, int newTemperatureData, int newHumidityData)
        {
            return $"No new temperature Data or HumidityData from Sensor, not an error or issue. Logging in case an issue occur.\n" +
                $": temperature{deviceWithData.Data?.Count} -> {sensor.TemperaturesData?.Count}" +
                       $" and humidity{deviceWithData.DataHumidity?.Count} -> {sensor.HumiditiesData?.Count}\n" +
                $"newTemperatureData {newTemperatureData}\nnewHumidityData {newHumidityData}";
        } 
      
        /// <summary>
        /// Sends the duplication warning with sensor and phone identifiers, and returns the same
        /// text so the caller can attach it to the sync status.
        /// </summary>
        private static string HandlePartialDataDuplication(string sensorUUID, SmartSensorDevice deviceWithData, Sensor sensor)
        {
            string exceptionMessage = $"App had a startingIndex for partial downloading, but the the value in the sensor plus the data received is  greater than the sensor logcount. " +
                        $".StartingLogCount {deviceWithData.StartingLogCount}, LogCount->{deviceWithData.LogCount}, DeviceDataCount {deviceWithData.Data.Count} ,App TemperaturesData count->  {sensor.TemperaturesData?.Count}";
            string deviceUUID = ServiceLocator.GetService<IDeviceInformation>().DeviceUUID;
            MessagingCenter.Send<object, Message>("BLEDataDowloadingTaskManager", "message", new Message
            {
                Type = MessageType.Warning,
                Properties = new Dictionary<string, string>
                    {
                         { "uuid", sensorUUID },
                         { "name",  sensor.Name},
                         { "device_uuid", deviceUUID }
                    },
                Attachment = new Exception(exceptionMessage)
            });
            return exceptionMessage;
        }

        /// <summary>
        /// Same warning flow as the partial case, with text for a resend of the whole log.
        /// </summary>
        private static string HandleCompleteDataDuplication(string sensorUUID, SmartSensorDevice deviceWithData, Sensor sensor)
        {
            string successMessage = $"App had a startingIndex for partial downloading, but the sensor sent the same amount of data as the complete logcount the sensors " +
                        $".StartingLogCount {deviceWithData.StartingLogCount}, LogCount->{deviceWithData.LogCount}, DeviceDataCount {deviceWithData.Data.Count} ,App TemperaturesData count->  {sensor.TemperaturesData?.Count}";
            string deviceUUID = ServiceLocator.GetService<IDeviceInformation>().DeviceUUID;
            MessagingCenter.Send<object, Message>("BLEDataDowloadingTaskManager", "message", new Message
            {
                Type = MessageType.Warning,
                Properties = new Dictionary<string, string>
                    {
                         { "uuid", sensorUUID },
                         { "name",  sensor.Name},
                         { "device_uuid", deviceUUID }
                    },
                Attachment = new Exception(successMessage)
            });
            return successMessage;
        }

        /// <summary>
        /// Dates the first stored reading: now, minus the device's TimeTick, minus one LogInterval
        /// per reading after the first, with minutes turned into seconds. For example, now
        /// 1,000,000, TimeTick 10, 5 readings and interval 15 give 1,000,000 − 600 − 3600 =
        /// 995,800.
        /// </summary>
        private static void CalculateSensorStartTimeOnCollected(SmartSensorDevice deviceWithData, Sensor sensor, long utcTimeStamp)
        {
            // The start time should be unix format since 1970
            sensor.StartTimeAt = utcTimeStamp -
                (deviceWithData.TimeTick * 60) -
                ((sensor.TemperaturesData.Count - 1) * deviceWithData.LogInterval * 60);
        }
        /// <summary>
        /// Same formula as CalculateSensorStartTimeOnCollected but counts back over the device's
        /// full LogCount, because after a partial download the stored list is shorter than the
        /// device's log.
        /// </summary>
        private static void CalculateSensorStartTimeOnTotal(SmartSensorDevice deviceWithData, Sensor sensor, long utcTimeStamp)
        {
            sensor.StartTimeAt = utcTimeStamp -
                (deviceWithData.TimeTick * 60) -
                ((deviceWithData.LogCount - 1) * deviceWithData.LogInterval * 60);
        }

        /// <summary>
        /// Calculate the days for the sensor to reach end of life since start
        /// This method is public because allows the sensor description to calculate the remaining days
        /// </summary>
        /// <param name="device">Bluetooth Device</param>
        /// <param name="sensor">DB Sensor Model</param>
        /// <returns>Days of EOL from start</returns>
        public static int CalculateEstimatedEndofLife(SmartSensorDevice device, Sensor sensor) 
        { 
            // Calculate the days to EOL
            int tempDataCount = sensor.TemperaturesData.Count();
            // The estimate is based only on how many temperature readings are stored.
            int samplesPerDay = 0;

            bool given3Channels = false;

            // A model number from the device takes priority over the stored one; without either, a
            // DeviceType of 0 or 1 with stored humidity data counts as three channels.
            if ((device != null && device.ModelNumber != null) || sensor.ModelNumber != null)
            {
                given3Channels = (device != null && device.ModelNumber != null) ? GlobalValues.IsSR3Sensor(device.ModelNumber) :
                    GlobalValues.IsSR3Sensor(sensor.ModelNumber);
            }
            else if (sensor != null)
            {

                given3Channels = (sensor.DeviceType == 0 || sensor.DeviceType == 1) && sensor.HumiditiesData != null && sensor.HumiditiesData.Count() > 0;
            }

            if (given3Channels || sensor.LogInterval == 15)
            {   //15 Minutes
                samplesPerDay = 4;
            }
            else
            { // 1 hour
                samplesPerDay = 2;
            }

            // The integer division happens first, so the remainder is dropped. 960 readings at 4
            // per day give 240 × 0.0416667 ≈ 10.00 and so 10, while 10 readings give 2 × 0.0416667
            // and truncate to 0.
            return (int)((tempDataCount / samplesPerDay) * 0.0416667);
        }

        /// <summary>
        /// Sends one Sentry event named SensorSyncStatus holding the device and stored reading
        /// counts, the reason text and whether the sync went on. Humidity counts are reported under
        /// the Body keys and temperature counts under the Cable keys.
        /// </summary>
        public static void captureSyncStatus(string sensorUUID, SmartSensorDevice deviceWithData, Sensor sensor, bool didSyncContinue, string reason, long timeStamp)
        {
            string deviceUUID = ServiceLocator.GetService<IDeviceInformation>().DeviceUUID;
            // Without a logged-in account, the event carries an empty user instead of none.
            Sentry.SentryUser user = new Sentry.SentryUser();
            if(Account.Current != null)
            {
                user = new Sentry.SentryUser { Id = Account.Current.UUID };
            }
            var extraData = new Dictionary<string, object>
            {
                { "uuid", sensorUUID },
                { "name", sensor.Name },
                { "device_uuid", deviceUUID },
                { "SyncStartingLogCount", deviceWithData.StartingLogCount },
                { "SensorBodyDataLength", deviceWithData.DataHumidity?.Count ?? 0 },
                { "AppBodyDataLength", sensor.HumiditiesData?.Count ?? 0 },
                { "SensorCableDataLength", deviceWithData.Data?.Count ?? 0 },
                { "AppCableDataLength", sensor.TemperaturesData?.Count ?? 0 },
                { "failureReason", reason },
                { "didSyncContinue", didSyncContinue == true ? "Yes" : "No" },
                { "timeStamp", timeStamp },
            };
            DiagnosticTool.LogSentry(new Exception("SensorSyncStatus"), user, extraData);
        }
        /// <summary>
        /// Reports a sensor that has stored readings but no start time as a CorruptedSensorData
        /// event in Sentry.
        /// </summary>
        public static void CaptureInvalidSensorData(string sensorUUID, Sensor sensor)
        {
            string deviceUUID = ServiceLocator.GetService<IDeviceInformation>().DeviceUUID;
            Sentry.SentryUser user = new Sentry.SentryUser();
            if (Account.Current != null)
            {
                user = new Sentry.SentryUser { Id = Account.Current.UUID };
            }
            // The copy made by CopyPrimitiveFields, rather than the database sensor itself, is
            // attached to the event, and the two reading lists are sent only as counts.
            Sensor logSensor = new Sensor();
            VersusTool<Sensor, Sensor>.CopyPrimitiveFields(sensor, logSensor);
            var extraData = new Dictionary<string, object>
            {
                { "uuid", sensorUUID },
                { "name", sensor.Name },
                { "device_uuid", deviceUUID },
                { "Sensor", logSensor },
                { "TemperatureBodyLength", sensor.HumiditiesData?.Count ?? 0 },
                { "TemperatureCableLength", sensor.TemperaturesData?.Count ?? 0 }
            };
            DiagnosticTool.LogSentry(new Exception("CorruptedSensorData"), user, extraData);
        }
    }
}
