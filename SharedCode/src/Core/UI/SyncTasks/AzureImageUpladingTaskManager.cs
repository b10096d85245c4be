/*
 * Uploads locally stored images to Azure storage on a repeating timer and removes each image
 * record once its upload succeeds. StartTimerForUploadAllImages schedules UploadAllImages on a
 * background task at a fixed interval. UploadAllImages loads every LocalImage and passes each one
 * in turn to UploadImage. UploadImage queues work on TaskManager.StartNetworkBackgroundTask, which
 * resolves the Realm record, gives the owning section or sensor a new image link, uploads the
 * bytes, and then commits or cancels the pending changes depending on the result.
 */
using System;
using System.Threading.Tasks;
using Core.Azure.Services;
using Core.Azure.Services.Mock;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.Utility;
using Realms;
using Xamarin.Forms;

namespace Core.UI.SyncTasks {
    public static class AzureImageUpladingTaskManager
    {
        /// <summary>
        /// Passed as timeDelay to StartNetworkBackgroundTask for each image.
        /// </summary>
        private static long SecondsToUploadOneImage = 30;
        /// <summary>
        /// The interval in seconds between timer runs, replaced by any non-default argument to
        /// StartTimerForUploadAllImages.
        /// </summary>
        private static long SecondsToUploadAllImages = 300;

        /// <summary>
        /// Set true around each timer-triggered run and read by UploadAllImages.
        /// </summary>
        private static bool IsUploading = false;

        public static void StartTimerForUploadAllImages(long secondsToUploadAllImages = 999999, bool mockAzureStatus = true)
        {
            // 999999 acts as "keep the current interval"; passing 120 makes this timer and any
            // later one fire every 120 seconds.
            if (secondsToUploadAllImages != 999999)
            {
                SecondsToUploadAllImages = secondsToUploadAllImages;
            }
            // Returning true keeps the timer repeating; the callback does not wait for the upload,
            // so a new run can start while the previous one is still going.
            Device.StartTimer(TimeSpan.FromSeconds(SecondsToUploadAllImages), () => {
                    Task.Run(async () => {
                        IsUploading = true;
                        await UploadAllImages(mockAzureStatus);
                        IsUploading = false;
                    });
                return true;
            });
            
        }

        public static async Task UploadAllImages(bool mockAzureStatus = true)
        {
            // Because of short-circuiting, reachability is checked only when IsUploading is true,
            // and the method returns early only if a run is flagged and the server is not
            // reachable.
            if (IsUploading && ! await Reachability.IsServerReachableAndRunning())
            {
                return;
            }
            DALServiceManager dalService = new DALServiceManager("Production");
            var localImages = dalService.GetAllImages();
            if (localImages == null)
            {
                return;
            }
            // Images are awaited one at a time, so uploads run sequentially.
            foreach (var localImage in localImages)
            {
                await UploadImage(localImage, mockAzureStatus);
            }
        }

        public static async Task UploadImage(LocalImage imageSource, bool mockAzureStatus = true)
        {
            // Realm objects are bound to their thread, so outside mockup mode a thread-safe
            // reference lets the background task resolve the same record; in mockup mode the
            // object is used directly.
            ThreadSafeReference.Object<LocalImage> imageReference = null;
            if (!GlobalValues.IsMockup)
            {
                imageReference = ThreadSafeReference.Create(imageSource);
            }

            await TaskManager.StartNetworkBackgroundTask(async (token) =>
                {
                    try
                    {
                        DALServiceManager dalService = new DALServiceManager("Production");
                        var image = imageReference != null
                            ? dalService.ResolveReference(imageReference)
                            : imageSource;
                        if (image == null)
                        {
                            return false;
                        }

                        // Images without bytes or without an owner cannot be uploaded, so they are
                        // deleted and reported as success.
                        if (image.ImageBytes == null)
                        {
                            dalService.Delete(image);
                            return true;
                        }

                        var section = image.OwnerSection;
                        var sensor = image.OwnerSensor;

                        if (section == null && sensor == null)
                        {
                            dalService.Delete(image);
                            return true;
                        }

                        // Links are UUID + seconds + ".jpg", e.g. UUID "abc" with editedAt 12345
                        // gives "abc12345.jpg".
                        string imageLink = null;
                        long editedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                        if (section != null)
                        {
                            // These edits are kept or dropped later by CommitTransaction or
                            // CancelTransaction, depending on the upload result.
                            dalService.Update(section, false);
                            imageLink = section.UUID + editedAt + ".jpg";
                            section.ImageLink = imageLink;
                            section.EditedAt = editedAt;
                            section.Image = null;
                        }

                        // When both owners exist, the sensor's link wins and is also written to
                        // the section, so the uploaded blob name matches both.
                        if (sensor != null)
                        {
                            dalService.Update(sensor, false);
                            imageLink = sensor.UUID + editedAt + ".jpg";
                            sensor.ImageLink = imageLink;
                            if (section != null)
                            {
                                section.ImageLink = imageLink;
                            }
                            sensor.EditedAt = editedAt;
                            sensor.Image = null;
                        }

                        IAzureStorage azureStorage;
                        if (!GlobalValues.IsMockup)
                        {
                            azureStorage = new AzureStorageService();
                        }
                        else
                        {
                            azureStorage = new AzureStorageMock(mockAzureStatus);
                        }

                        bool uploaded = false;
                        var bytes = image.ImageBytes;
                        try
                        {
                            // Blocks this worker until the upload completes; on failure the
                            // pending changes are cancelled and the exception reaches the outer
                            // catch, which logs it and returns false.
                            Task.Run(async () => {
                                uploaded = await azureStorage.UploadImage(bytes, imageLink);
                            }).Wait();
                        }
                        catch
                        {
                            dalService.CancelTransaction();
                            throw;
                        }

                        // The image is deleted only after a successful upload, in the same commit
                        // as the link changes; otherwise everything is rolled back and the image
                        // stays for the next run.
                        if (uploaded)
                        {
                            dalService.Delete(image);
                            dalService.CommitTransaction();
                        }
                        else
                        {
                            dalService.CancelTransaction();
                        }
                    }
                    catch(Exception e)
                    {
                        Logger.Debug(e);
                        return false;
                    }
                    
                    return true;
                },timeDelay:SecondsToUploadOneImage);
        }




    }
}
