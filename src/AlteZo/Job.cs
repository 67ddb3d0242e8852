/*
 * A pooled unit of background work that JobManager queues and JobWorker threads carry out. Static
 * factories take an instance from ObjectPool and fill the fields its kind uses; SaveFile and
 * DesFile are marked seq, which routes them into JobManager's per-path sequential map. Workers set
 * state and result, and because Job is a CustomYieldInstruction a coroutine can yield on it until
 * state reaches FINISH.
 */
using System;
using UnityEngine;

namespace AlteZo
{
    public enum JobState { WAIT, DOING, FAIL, FINISH }
    public enum JobKind
    {
        DOWNLOAD = 0, // 下载
        SAVEFILE,   // 存储文件
        COPYAPK,    // apk拷贝
        DESFILE,
        READFILE,   // 读取
        DOWNEXTERN  // 下载外部
    }

    public class Job : CustomYieldInstruction, IPool, IDisposable
    {
        public JobKind kind;
        public volatile JobState state;
        public FileMeta fileMeta;   // [key] name
        public RemoteMeta remoteMeta;
        public string cont; //shared contents
        public string path;
        public bool des;
        public string longName;

        public object result;
        public bool seq;

        public bool disposed;

        /// <summary>
        /// Fields a factory doesn't assign keep whatever the pooled instance held from earlier use;
        /// Info and the worker read only the fields belonging to the job's kind.
        /// </summary>
        public static Job DownLoad(FileMeta fm)
        {
            var job = ObjectPool<Job>.Pop();
            job.kind = JobKind.DOWNLOAD;
            job.state = JobState.WAIT;
            job.fileMeta = fm;
            job.path = null;
            job.cont = null;
            job.result = null;
            job.seq = false;
            return job;
        }

        public static Job DownExtern(RemoteMeta meta)
        {
            var job = ObjectPool<Job>.Pop();
            job.kind = JobKind.DOWNEXTERN;
            job.state = JobState.WAIT;
            job.remoteMeta = meta;
            job.cont = null;
            job.result = null;
            job.seq = false;
            return job;
        }

        public static Job SaveFile(string path, string cont)
        {
            var job = ObjectPool<Job>.Pop();
            job.kind = JobKind.SAVEFILE;
            job.state = JobState.WAIT;
            job.fileMeta = null;
            job.path = path;
            job.cont = cont;
            job.result = null;
            // seq makes AddJob and AddHighJob hand this job to AddSeqJob, keyed by kind and path.
            job.seq = true;
            return job;
        }

        public static Job CopyAPK(string longName)
        {
            var job = ObjectPool<Job>.Pop();
            job.kind = JobKind.COPYAPK;
            job.state = JobState.WAIT;
            job.longName = longName;
            job.result = null;
            job.seq = false;
            return job;
        }

        public static Job ReadFile(string path)
        {
            var job = ObjectPool<Job>.Pop();
            job.kind = JobKind.READFILE;
            job.state = JobState.WAIT;
            job.path = path;
            job.result = null;
            job.seq = false;
            return job;
        }

        public static Job DesFile(string path, string cont, bool des)
        {
            var job = ObjectPool<Job>.Pop();
            job.kind = JobKind.DESFILE;
            job.state = JobState.WAIT;
            job.path = path;
            job.cont = cont;
            job.result = null;
            job.seq = true;
            job.des = des;
            return job;
        }

        /// <summary>
        /// Returns an empty string for DOWNEXTERN, which has no case here.
        /// </summary>
        public string Info()
        {
            switch (kind)
            {
                case JobKind.DOWNLOAD:
                    return fileMeta.GetLongName();
                case JobKind.SAVEFILE:
                    return path;
                case JobKind.COPYAPK:
                    return longName;
                case JobKind.DESFILE:
                    return path;
                case JobKind.READFILE:
                    return path;
            }
            return "";
        }

        /// <summary>
        /// Undoes Dispose so a reused instance is finalized again if it is dropped without being
        /// disposed.
        /// </summary>
        public void Revive()
        {
            disposed = false;
            GC.ReRegisterForFinalize(this);
        }

        /// <summary>
        /// A second call only logs a warning; the first turns off finalization.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
            {
                Logger.LogWarning("{0} Disposed", GetType().Name);
                return;
            }
            disposed = true;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// FAIL also keeps a waiting coroutine suspended, since failed jobs are put back in a queue
        /// and tried again.
        /// </summary>
        public override bool keepWaiting
        { // underlying yield instruction's property
            get
            {
                return !(this.state == JobState.FINISH);
            }
        }

        ~Job()
        {
            Logger.LogWarning("{0} finalize", GetType().Name);
            Dispose();
        }
    }
}
