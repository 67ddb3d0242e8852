/*
 * Hands jobs to a growing set of JobWorker threads and reports them back on the thread that calls
 * Update. Workers pull from three stores in priority order: a map of sequential jobs keyed by kind
 * and path, then the high queue, then the normal queue. Finished jobs come back through the
 * finishs queue, and Update raises onfinish for each, returns it to the pool, may start one more
 * worker and wakes idle ones. Update must be called repeatedly, since it is where workers are
 * created and finished jobs are delivered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Net;
using System.Collections.Concurrent;

namespace AlteZo
{
    public class JobManager : Singleton<JobManager>, IDisposable
    {
        public delegate void OnFinish(Job job);

        private ConcurrentQueue<Job> jobs;
        private ConcurrentQueue<Job> highs;
        private ConcurrentDictionary<int, Job> seqs;
        private volatile ConcurrentQueue<Job> finishs;
        private Dictionary<int, JobWorker> workers;
        private int workerCount;
        private int guid;
        public uint maxwokern;

        public OnFinish onfinish;

        public JobManager()
        {
            jobs = new ConcurrentQueue<Job>();
            highs = new ConcurrentQueue<Job>();
            seqs = new ConcurrentDictionary<int, Job>();
            workers = new Dictionary<int, JobWorker>();
            finishs = new ConcurrentQueue<Job>();
            guid = 1;
            workerCount = 0;
            maxwokern = 4;
            // Logging is the default handler; DLoadingManager adds its own to it with +=.
            onfinish = LogJobFinish;

            // Raises the .NET limit on concurrent HttpWebRequest connections per host, which the
            // workers' downloads use.
            ServicePointManager.DefaultConnectionLimit = 10;
        }

        public void AddJob(Job job)
        {
            if (job.seq)
            {
                AddSeqJob(job);
                return;
            }
            job.state = JobState.WAIT;
            jobs.Enqueue(job);
        }
        public void AddHighJob(Job job)
        {
            if (job.seq)
            {
                AddSeqJob(job);
                return;
            }
            job.state = JobState.WAIT;
            highs.Enqueue(job);
        }
        public void AddSeqJob(Job job)
        {
            job.state = JobState.WAIT;
            job.seq = true;

            // Adding an enum to a string concatenates the kind name and path, so SAVEFILE and
            // DESFILE jobs for one path get different keys.
            int key = (job.kind + job.path).GetHashCode();
            // A job with the same key replaces the pending one, so only the latest content for a
            // path waits to be written.
            seqs.AddOrUpdate(key, job, (_, __) => { return job; });
        }

        private Job FetchSeq()
        {
            Job job;
            int key = -1;
            // Takes whichever key enumeration yields first, so sequential jobs for different paths
            // run in no set order; an empty map leaves key at -1 for TryRemove.
            foreach (var kv in seqs)
            {
                key = kv.Key;
                break;
            }
            if (seqs.TryRemove(key, out job))
            {
                return job;
            }
            return null;
        }

        private Job FetchHigh()
        {
            Job job;
            if (highs.TryDequeue(out job))
            {
                return job;
            }
            return null;
        }

        public Job FetchJob()
        {
            Job job = FetchSeq();
            if (job != null)
            {
                return job;
            }
            job = FetchHigh();
            if (job != null)
            {
                return job;
            }
            if (jobs.TryDequeue(out job))
            {
                return job;
            }
            return null;
        }

        public void AddFinishJob(Job job)
        {
            finishs.Enqueue(job);
        }

        // 分发给工作线程 当任务数超过线程数2倍就增加工作线程
        // 回调在主线程触发
        public void Update()
        {
            Job job;
            while (finishs.Count > 0)
            {
                if (!finishs.TryDequeue(out job)) break;
                if (onfinish != null)
                {
                    onfinish(job);
                }
                // After onfinish returns, the job goes back to ObjectPool, so handlers must not
                // keep references to it.
                ObjectPool<Job>.Push(job);
            }
            // Sequential jobs aren't counted. With 3 workers and 7 queued jobs, 7 > 6 and 3 < 4,
            // so a fourth worker starts; the first call always starts one because workerCount is
            // 0.
            int pendingCount = jobs.Count + highs.Count;
            if (pendingCount > workerCount * 2 && workerCount < maxwokern || workerCount <= 0)
            {
                int id = this.guid++;
                Logger.Info("Start Worker {0} {1} {2} {3}", id, pendingCount, workerCount, maxwokern);
                workers.Add(id, new JobWorker(id));
                this.workerCount++;
            }

            // Wakes one worker per pending job up to maxwokern; with nothing pending the first
            // worker is still woken, since the count check follows Resume.
            var resumed = 0;
            foreach (var kv in workers)
            {
                kv.Value.Resume();
                ++resumed;
                if (resumed >= pendingCount)
                {
                    break;
                }
                if (resumed >= maxwokern)
                {
                    return;
                }
            }
        }

        private void LogJobFinish(Job job)
        {
            if (AppConst.IsPublishApk)
            {
                return;
            }
            switch (job.kind)
            {
                case JobKind.DOWNLOAD:
                    Logger.Info("DownLoad Test Finished(" + Time.realtimeSinceStartup + "):" + job.fileMeta.name);
                    break;
                case JobKind.SAVEFILE:
                    Logger.Info("SaveFile Finished: manifest");
                    break;
            }
        }

        public override void Dispose()
        {
            foreach (var kv in workers)
            {
                kv.Value.Dispose();
            }
            workers = null;
            base.Dispose();
        }

        ~JobManager()
        {
            Dispose();
        }
    }

}
