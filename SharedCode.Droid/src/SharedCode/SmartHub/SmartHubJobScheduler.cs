/*
 * Schedules SmartHubJob with the platform JobScheduler as a periodic job under the fixed id 1, and
 * cancels it again. StartAndSchedule first starts the foreground hub service directly, then
 * schedules the job. ScheduleHub caches the JobScheduler in a static field, which StopSchedule
 * reuses or looks up again when it is null.
 */
using Android.App;
using Android.App.Job;
using Android.Content;
using Java.Lang;

namespace SharedCode.SmartHub
{
    public static class SmartHubJobScheduler
    {
        private static JobScheduler _jobScheduler;

        /// <summary>
        /// Extension helper that points a JobInfo.Builder at the Java class registered for the
        /// JobService type T.
        /// </summary>
        static JobInfo.Builder CreateJobBuilderUsingJobId<T>(
        this Context context,
        int jobId)
        where T : JobService
        {
            var javaClass = Class.FromType(typeof(T));
            var serviceComponent = new ComponentName(context, javaClass);
            return new JobInfo.Builder(jobId, serviceComponent);
        }

        public static void StartAndSchedule(long scheduleSeconds = 0)
        {
            // Starting service in foreground
            SmartHubServiceProvider.StartSmartHubService();

            ScheduleHub(scheduleSeconds);
        }
        public static bool ScheduleHub(long scheduleSeconds = 0)
        {
            var context = Application.Context;
            // Reusing id 1 means each call replaces any job already scheduled under that id rather
            // than adding a second one.
            var jobBuilder = context.CreateJobBuilderUsingJobId<SmartHubJob>(1);
            jobBuilder.SetPeriodic(scheduleSeconds);
            JobInfo job = jobBuilder.Build();

            _jobScheduler = (JobScheduler)context.GetSystemService(Context.JobSchedulerService);
            var scheduleResult = _jobScheduler.Schedule(job);
            // OK result is 1
            return 1 == scheduleResult;
        }

        public static void StopSchedule()
        {
            var jobScheduler = _jobScheduler ?? (JobScheduler)Application.Context.GetSystemService(Context.JobSchedulerService);
            // CancelAll cancels every job this app has scheduled, not only job 1.
            jobScheduler?.CancelAll();
            // Clearing the cache makes the next StopSchedule fetch the scheduler again.
            _jobScheduler = null;
        }
    }
}
