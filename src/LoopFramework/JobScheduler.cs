using System;
using System.Collections.Generic;

namespace LoopFramework
{
    /// <summary>
    /// Runs actions once after a delay, pumped by LoopWrapper.Update.
    /// </summary>
    public static class JobScheduler
    {
        private class Job
        {
            public Action action;
            public float timeLeft;
        }

        private static List<Job> s_jobs = new List<Job>();

        public static void AddJobs(Action job, float delaySec)
        {
            Job newJob = new Job();
            newJob.action = job;
            newJob.timeLeft = delaySec;
            s_jobs.Add(newJob);
        }

        /// <summary>
        /// Due jobs run in the order they were added. They are taken off the list before they
        /// run, so a job that adds a job waits for a later Update.
        /// </summary>
        public static void Update(float dtSec)
        {
            List<Job> dueJobs = new List<Job>();
            foreach (Job job in s_jobs)
            {
                job.timeLeft -= dtSec;
                if (job.timeLeft <= 0f)
                    dueJobs.Add(job);
            }

            foreach (Job job in dueJobs)
            {
                s_jobs.Remove(job);
                job.action();
            }
        }
    }
}
