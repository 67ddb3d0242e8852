/*
 * Runs one background thread that repeatedly pulls jobs from JobManager, carries them out and
 * reports back. Successful jobs go to JobManager's finish queue, while a download that returns an
 * error string, or any job that throws, is marked FAIL and put back in a queue to be tried again.
 * When no job is available the thread waits on an AutoResetEvent that JobManager.Update sets
 * through Resume. Downloads stream into a .tmp file through native FileStreamNI calls and only
 * then replace the target by delete and rename, so an exception during the transfer leaves the
 * target untouched.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Runtime.InteropServices;
using Core;

namespace AlteZo
{
    class JobWorker
    {
        const string PATHDLL = "xlua";   // windows dll 名称 [没有.dll后缀]

        /// <summary>
        /// Remove and rename come from the native library named by PATHDLL; SaveFile uses these,
        /// while the download and copy paths use Core.FileStreamNI.
        /// </summary>
        [DllImport(PATHDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fsni_remove(string filename);
        [DllImport(PATHDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fsni_rename(string oldname, string newname);

        public Thread thread;
        int guid;

        private volatile bool disposed;

        /// <summary>
        /// Transfer buffer of AppConst.DownBufferLen bytes, allocated on the first download and
        /// reused; each worker has its own, so threads never share it.
        /// </summary>
        private byte[] bytes;
        private AutoResetEvent autoEvent;

        public JobWorker(int guid)
        {
            disposed = false;
            autoEvent = new AutoResetEvent(false);
            this.guid = guid;
            thread = new Thread(new ThreadStart(Work));
            thread.Name = "worker" + guid;
            thread.Priority = System.Threading.ThreadPriority.Normal;
            // A background thread does not keep the process alive at exit.
            thread.IsBackground = true;
            thread.Start();
        }

        private void Work()
        {
            Logger.Info("Worker {0} Start", guid);
            while (true)
            {
                var job = JobManager.Instance.FetchJob();
                if (job == null)
                {
                    // Blocks until Resume or Stop sets the event; a Set made while the thread was
                    // busy stays signaled, so the next wait returns at once.
                    autoEvent.WaitOne();
                }
                else
                {
                    try
                    {
                        switch (job.kind)
                        {
                            case JobKind.DOWNEXTERN:
                                {
                                    var error = DownExtern(job.remoteMeta);
                                    if (error == null) // 下载成功
                                    {
                                        job.state = JobState.FINISH;
                                        JobManager.Instance.AddFinishJob(job);
                                    }
                                    else
                                    {
                                        // Failed downloads rejoin the normal queue and are fetched
                                        // again like new ones, with result holding the error text.
                                        job.state = JobState.FAIL;
                                        job.result = error;
                                        JobManager.Instance.AddJob(job);
                                    }
                                }
                                break;
                            case JobKind.DOWNLOAD:
                                {//下载失败重新放回工作队列
                                    var error = DownLoad(job.fileMeta);
                                    if (error == null) // 下载成功
                                    {
                                        job.state = JobState.FINISH;
                                        JobManager.Instance.AddFinishJob(job);
                                    }
                                    else
                                    {
                                        job.state = JobState.FAIL;
                                        job.result = error;
                                        JobManager.Instance.AddJob(job);
                                    }
                                }
                                break;
                            case JobKind.READFILE:
                                {
                                    job.result = ReadFile(job.path);
                                    job.state = JobState.FINISH;
                                    JobManager.Instance.AddFinishJob(job);
                                }
                                break;
                            case JobKind.SAVEFILE:
                                {
                                    SaveFile(job.path, job.cont);
                                    job.state = JobState.FINISH;
                                    JobManager.Instance.AddFinishJob(job);
                                }
                                break;
                            case JobKind.COPYAPK:
                                {
                                    CopyAPK(job.longName);
                                    job.state = JobState.FINISH;
                                    JobManager.Instance.AddFinishJob(job);
                                }
                                break;
                            case JobKind.DESFILE:
                                {
                                    DesSaveFile(job.path, job.cont, job.des);
                                    job.state = JobState.FINISH;
                                    JobManager.Instance.AddFinishJob(job);
                                }
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        ErrorSystem.Set(ErrorSystemOption.JobErr, string.Format("job error, kind{0}, info{1}, msg:{2}", job.kind, job.Info(), e.Message));
                        Logger.LogWarning("Job [{0}] Failed. Exception {1} ", job.Info(), e.Message);
                        job.state = JobState.FAIL;
                        job.result = e.Message;
                        // AddSeqJob stores the retry under its kind and path, replacing any job
                        // for the same path queued in the meantime.
                        if (job.seq) // 串行任务放回工作队列头部
                        {
                            JobManager.Instance.AddSeqJob(job);
                        }
                        else
                        {
                            JobManager.Instance.AddJob(job); // 放回工作队列
                        }
                    }
                }
                // disposed is checked only after a job or a wake-up, so Stop's Set is what lets an
                // idle thread reach this check.
                if (disposed)
                {
                    break;
                }
                System.Threading.Thread.Sleep(1);
            }

            Logger.Info("Worker {0} Stop", guid);
        }

        /// <summary>
        /// Returns null on success or an error string; network and I/O failures throw instead and
        /// end up in Work's catch.
        /// </summary>
        private string DownExtern(RemoteMeta meta)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(meta.url);
            req.KeepAlive = false;
            using var response = req.GetResponse();
            using var stream = response.GetResponseStream();
            var fileName = meta.GetFileName();
            var fullPath = AppConst.remotePath + "/" + fileName;
            var tmpFullpath = fullPath + ".tmp";
            if (bytes == null)
            {
                bytes = new byte[AppConst.DownBufferLen];
            }
            var file = Core.FileStreamNI.fsni_open(tmpFullpath, 0x1);
            if (file != IntPtr.Zero)
            {
                int count = 0;
                try
                {
                    while ((count = stream.Read(bytes, 0, bytes.Length)) > 0)
                    {
                        Core.FileStreamNI.fsni_write(file, bytes, count);
                    }
                }
                finally
                {
                    Core.FileStreamNI.fsni_close(file);
                }
            }
            else
            {
                return "OpenFail:" + tmpFullpath;
            }
            stream.Close();
            stream.Dispose();
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
            Core.FileStreamNI.fsni_rename(tmpFullpath, fullPath);
            return null;
        }

        private string DownLoad(FileMeta fileMeta)
        {
            var longName = fileMeta.GetLongName();
            // The URL is FtpPath, then the bundle's language slot, then md5 followed by name, each
            // joined with "/".
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(AppConst.FtpPath + "/" + fileMeta.GetLanguage() + "/" + longName);
            req.KeepAlive = true;
            var fullPath = fileMeta.GetFullPath();
            var tmpfullPath = fullPath + ".tmp";
            using var response = req.GetResponse();
            using var stream = response.GetResponseStream();
            if (bytes == null)
            {
                bytes = new byte[AppConst.DownBufferLen];
            }

            var file = Core.FileStreamNI.fsni_open(tmpfullPath, 0x1);
            if (file != IntPtr.Zero)
            {
                int count = 0;
                try
                {
                    while ((count = stream.Read(bytes, 0, bytes.Length)) > 0)
                    {
                        Core.FileStreamNI.fsni_write(file, bytes, count);
                    }
                }
                finally
                {
                    Core.FileStreamNI.fsni_close(file);
                }
            }
            stream.Close();
            stream.Dispose();

            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
            Core.FileStreamNI.fsni_rename(tmpfullPath, fullPath);

            // A missing target after the rename is returned as an error, so Work re-queues the
            // download.
            if (!File.Exists(fullPath))
            {
                return "SaveButNoFile:" + fullPath;
            }
            return null;
        }

        // Copies a bundle shipped in the stream assets into the persistent bundle folder.
        private void CopyAPK(string longName)
        {
            // Copies to the long name plus .tmp in AppConst.ABPath, overwriting any earlier temp,
            // then swaps it in as the downloads do; a missing source throws and Work re-queues the
            // job.
            var fullPath = AppConst.ABPath + "/" + longName;
            File.Copy(AppConst.StreamABPath + "/" + longName, fullPath + ".tmp", true);
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
            Core.FileStreamNI.fsni_rename(fullPath + ".tmp", fullPath);
        }

        /// <summary>
        /// The bytes end up in job.result for whoever waits on the job.
        /// </summary>
        private byte[] ReadFile(string path)
        {
            return File.ReadAllBytes(path);
        }

        private void SaveFile(string path, string contents)
        {
            Logger.Info("SaveFile {0}", path);
            // The temp name appends the current millisecond, so save.json at 345 ms becomes
            // save.json345.tmp.
            string pathTmp = path + DateTime.Now.Millisecond + ".tmp";
            using (FileStream fs = new FileStream(pathTmp, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
            {
                // Encoding.Default here differs from the UTF-8 used by DesSaveFile.
                byte[] byteBuffer = System.Text.Encoding.Default.GetBytes(contents);
                fs.Write(byteBuffer, 0, byteBuffer.Length);
                fs.Flush();
                fs.Close();
            }

            if (File.Exists(path))
            {
                fsni_remove(path);
            }

            // If the old file survived the native remove, the temp is discarded and the
            // IOException sends the job back through Work's catch as a sequential retry.
            if (!File.Exists(path))
            {
                fsni_rename(pathTmp, path);
            }
            else
            {
                fsni_remove(pathTmp);
                throw new IOException("SaveFile can not replace " + path);
            }

        }


        private void DesSaveFile(string fileName, string cont, bool des)
        {
            if (!Directory.Exists(AppConst.desPath))
            {
                Directory.CreateDirectory(AppConst.desPath);
            }
            // With UseResources the name is used as given; otherwise it is appended to desPath
            // with no separator added, so one of the two must supply it.
            string fullPath;
            if (AppConst.UseResources)
            {
                fullPath = fileName;
            }
            else
            {
                fullPath = AppConst.desPath + fileName;
            }
            try
            {
                if (!File.Exists(fullPath))
                {
                    using (File.Create(fullPath))
                    {
                    }
                }

                // append is false, so existing content is replaced, and Encoding.UTF8 makes
                // StreamWriter write a byte-order mark first.
                using (StreamWriter sw = new StreamWriter(fullPath, false, System.Text.Encoding.UTF8))
                {
                    sw.Write(cont);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                Logger.LogWarning("DesSaveFile {0} Failed, Msg: {1}", fileName, e.Message);
                // After logging, the exception is rethrown so Work marks the job FAIL and
                // re-queues it.
                throw;
            }
        }

        /// <summary>
        /// Join returns only once Work leaves its loop, which needs disposed to be true, so Dispose
        /// sets that flag before calling this.
        /// </summary>
        public void Stop()
        {
            autoEvent.Set();
            thread.Join();
            autoEvent.Dispose();
        }

        public void Dispose()
        {
            disposed = true;
            Stop();
        }

        /// <summary>
        /// Wakes the thread if it is waiting; otherwise the event stays set and its next wait
        /// passes straight through.
        /// </summary>
        internal void Resume()
        {
            autoEvent.Set();
        }
    }

}
