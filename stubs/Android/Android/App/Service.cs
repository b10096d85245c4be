// Stand-in for Mono.Android's Android.App.Service and the job scheduler (Android.App.Job): started
// services run on the main thread; periodic jobs are timers that start their JobService.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public abstract class Service : ContextWrapper
    {
        internal int ForegroundId { get; set; }

        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
            => StartCommandResult.Sticky;

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnDestroy() { }

        // A foreground service shows its notification for as long as it runs in the foreground.
        public void StartForeground(int id, Notification notification)
        {
            ForegroundId = id;
            notification.Flags |= NotificationFlags.ForegroundService;
            ((NotificationManager)GetSystemService(NotificationService)).Notify(id, notification);
        }

        public void StopForeground(bool removeNotification)
        {
            if (ForegroundId != 0 && removeNotification)
                ((NotificationManager)GetSystemService(NotificationService)).Cancel(ForegroundId);
            ForegroundId = 0;
        }

        public void StopSelf() => ActivityThread.StopService(GetType());
    }
}

namespace Android.App.Job
{
    public class JobParameters : Java.Lang.Object
    {
        internal JobParameters(int jobId) { JobId = jobId; }

        public int JobId { get; }
    }

    public abstract class JobService : Service
    {
        public abstract bool OnStartJob(JobParameters @params);

        public abstract bool OnStopJob(JobParameters @params);

        public sealed override IBinder OnBind(Intent intent) => new Binder();
    }

    public class JobInfo : Java.Lang.Object
    {
        // Android does not run a periodic job more often than every 15 minutes.
        public const long MinPeriodMillis = 15 * 60 * 1000;

        JobInfo(int id, ComponentName service, long intervalMillis)
        {
            Id = id;
            Service = service;
            IntervalMillis = intervalMillis;
        }

        public int Id { get; }
        public ComponentName Service { get; }
        public long IntervalMillis { get; }
        public bool IsPeriodic => IntervalMillis > 0;

        public class Builder : Java.Lang.Object
        {
            readonly int jobId;
            readonly ComponentName service;
            long interval;

            public Builder(int jobId, ComponentName jobService)
            {
                this.jobId = jobId;
                service = jobService;
            }

            public Builder SetPeriodic(long intervalMillis)
            {
                interval = Math.Max(intervalMillis, MinPeriodMillis);
                return this;
            }

            public JobInfo Build() => new JobInfo(jobId, service, interval);
        }
    }

    public class JobScheduler : Java.Lang.Object
    {
        public const int ResultFailure = 0;
        public const int ResultSuccess = 1;

        readonly Dictionary<int, Timer> jobs = new Dictionary<int, Timer>();

        // A job with the same id replaces the earlier one. A periodic job first runs one period
        // after it is scheduled; a one-off job runs at once.
        public int Schedule(JobInfo job)
        {
            var type = job.Service?.Type;
            if (type == null || !typeof(Job.JobService).IsAssignableFrom(type)) return ResultFailure;
            lock (jobs)
            {
                if (jobs.TryGetValue(job.Id, out var old)) old.Dispose();
                var due = job.IsPeriodic ? job.IntervalMillis : 0;
                var period = job.IsPeriodic ? job.IntervalMillis : Timeout.Infinite;
                jobs[job.Id] = new Timer(_ => ActivityThread.RunJob(type, job.Id), null, due, period);
            }
            return ResultSuccess;
        }

        public void CancelAll()
        {
            lock (jobs)
            {
                foreach (var timer in jobs.Values) timer.Dispose();
                jobs.Clear();
            }
        }
    }
}
