/*
 * Stand-in for the FluentScheduler library (not served by NuGet here): only the members BEHEPCSMon
 * calls, doing the real work with System.Threading timers. A schedule made ToRunNow runs at once,
 * then every interval; each run takes a new instance from JobManager.JobFactory and raises
 * JobStart, JobEnd and, when the job throws, JobException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace FluentScheduler
{
    /// <summary>
    /// Runs jobs on System.Threading timers. Registry.Schedule records a Schedule whose job comes
    /// from JobManager.JobFactory, and WithName, ToRunNow and AndEvery(n).Milliseconds set it up.
    /// Initialize then gives each schedule one timer, due at once after ToRunNow and otherwise
    /// after one interval. Each run raises JobStart, JobEnd and, if the job throws, JobException.
    /// </summary>
    public interface IJob
    {
        void Execute();
    }

    public interface IJobFactory
    {
        IJob GetJobInstance<T>() where T : IJob;
    }

    public class JobStartInfo
    {
        public string Name { get; internal set; }
        public DateTime StartTime { get; internal set; }
    }

    public class JobEndInfo
    {
        public string Name { get; internal set; }
        public TimeSpan Duration { get; internal set; }
        public DateTime? NextRun { get; internal set; }
    }

    public class JobExceptionInfo
    {
        public string Name { get; internal set; }
        public Exception Exception { get; internal set; }
    }

    public class Registry
    {
        internal readonly List<Schedule> Schedules = new List<Schedule>();

        public Schedule Schedule<T>() where T : IJob
        {
            var schedule = new Schedule(() => JobManager.JobFactory.GetJobInstance<T>(), typeof(T).Name);
            Schedules.Add(schedule);
            return schedule;
        }
    }

    public class Schedule
    {
        internal readonly Func<IJob> CreateJob;
        internal string Name;
        internal bool RunNow;
        internal int? IntervalMs;
        internal Timer Timer;
        internal DateTime? NextRun;

        internal Schedule(Func<IJob> createJob, string name)
        {
            CreateJob = createJob;
            Name = name;
        }

        public Schedule WithName(string name)
        {
            Name = name;
            return this;
        }

        public Schedule ToRunNow()
        {
            RunNow = true;
            return this;
        }

        public TimeUnit AndEvery(int interval) => new TimeUnit(this, interval);
    }

    public class TimeUnit
    {
        private readonly Schedule schedule;
        private readonly int interval;

        internal TimeUnit(Schedule schedule, int interval)
        {
            this.schedule = schedule;
            this.interval = interval;
        }

        /// <summary>
        /// Only milliseconds exist here, whereas FluentScheduler's TimeUnit also offers seconds,
        /// minutes, hours and longer units.
        /// </summary>
        public void Milliseconds() => schedule.IntervalMs = interval;
    }

    public static class JobManager
    {
        private static readonly List<Schedule> Running = new List<Schedule>();

        public static IJobFactory JobFactory { get; set; }

        public static event Action<JobStartInfo> JobStart;
        public static event Action<JobEndInfo> JobEnd;
        public static event Action<JobExceptionInfo> JobException;

        public static void Initialize(params Registry[] registries)
        {
            foreach (var registry in registries)
            {
                foreach (var schedule in registry.Schedules)
                {
                    lock (Running)
                        Running.Add(schedule);
                    var period = schedule.IntervalMs ?? Timeout.Infinite;
                    var due = schedule.RunNow ? 0 : period;
                    schedule.NextRun = due == Timeout.Infinite ? (DateTime?)null : DateTime.Now.AddMilliseconds(due);
                    schedule.Timer = new Timer(_ => Run(schedule), null, due, period);
                }
            }
        }

        private static void Run(Schedule schedule)
        {
            var start = DateTime.Now;
            schedule.NextRun = schedule.IntervalMs.HasValue ? start.AddMilliseconds(schedule.IntervalMs.Value) : (DateTime?)null;
            JobStart?.Invoke(new JobStartInfo { Name = schedule.Name, StartTime = start });
            var watch = Stopwatch.StartNew();
            try
            {
                schedule.CreateJob().Execute();
            }
            catch (Exception e)
            {
                JobException?.Invoke(new JobExceptionInfo { Name = schedule.Name, Exception = e });
            }
            JobEnd?.Invoke(new JobEndInfo { Name = schedule.Name, Duration = watch.Elapsed, NextRun = schedule.NextRun });
        }
    }
}
