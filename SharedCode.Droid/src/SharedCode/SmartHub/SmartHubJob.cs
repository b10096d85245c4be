using Android.App;
using Android.App.Job;
using Core.Utility;

namespace SharedCode.SmartHub
{
    [Service(Name = "com.lannelor.smartrock2.SmartHubJob", Permission = "android.permission.BIND_JOB_SERVICE")]
    public class SmartHubJob : JobService
    {
        /// <summary>
        /// Starting the service is the whole job, so false tells the scheduler the work is already
        /// finished.
        /// </summary>
        public override bool OnStartJob(JobParameters jobParams)
        {
            SmartHubServiceProvider.StartSmartHubService();

            return false; // Answers the question: "Is there still work going on?"    
        }

        public override bool OnStopJob(JobParameters jobParams)
        {
            return false; // Answers the question: "Should this job be retried?"
        }
    }
}
