/*
 * Tracks which resource files still need fetching and turns requests for them into jobs on the
 * shared JobManager. Unless AppConst.UseResources is set, the constructor starts Prepare as a
 * coroutine, which downloads the server manifest, LZ4-decompresses and parses it, marks the
 * manager ready and hands the manifest to onready. DownBack registers a background list, while
 * DownLoad, ReDownLoad and DownRemote queue explicit requests, and all of them share the loading,
 * highLoads and remainFiles maps. JobManager's finish callback reaches OnJobFinish, which clears
 * those entries, raises onfinish and, after a background file, starts the next unfinished one in
 * the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System;
using System.Diagnostics;
using AlteZo.Util;
using www = UnityEngine.Networking.UnityWebRequest;

namespace AlteZo
{
    public class DLoadingManager
    {
        public delegate void OnFinish(string path);
        public delegate void OnReady(ResourceManifest manifest);

        /// <summary>
        /// Long names and remote URLs queued through DownLoad, ReDownLoad or DownRemote; a finished
        /// DOWNLOAD found here does not start another background file.
        /// </summary>
        Dictionary<string, bool> highLoads;
        /// <summary>
        /// Every long name or URL with a job in flight, checked before queuing so one file has at
        /// most one job at a time.
        /// </summary>
        Dictionary<string, bool> loading;
        /// <summary>
        /// Background files in the order DownBack received them, accumulated across all calls.
        /// </summary>
        List<FileMeta> files;
        // remain
        Dictionary<string, int> remainFiles;

        /// <summary>
        /// Long names that ship inside the package; LoadEx copies these from the stream assets
        /// instead of downloading them.
        /// </summary>
        Dictionary<string, bool> streamAssets;

        /// <summary>
        /// Index into files of the next background candidate; OnDownLoad moves it forward only, so
        /// entries before it are never scanned again.
        /// </summary>
        int nextBackIndex;

        public OnFinish onfinish;
        public OnReady onready;

        /// <summary>
        /// Set once the manifest has been parsed, or at construction when AppConst.UseResources is
        /// set; a failed manifest fetch leaves it false.
        /// </summary>
        bool ready;

        public DLoadingManager(Dictionary<string, bool> streamAssets)
        {
            var stk = new StackTrace();
            Logger.Info("Create DLoadManager", stk.ToString());
            if (AppConst.UseResources)
            {
                ready = true;
            }
            else
            {
                CoroutineManager.Instance.StartCoroutineRequestInternal(Prepare(), false);
                ready = false;
            }

            highLoads = DictionaryPool<string, bool>.Pop();
            loading = DictionaryPool<string, bool>.Pop();
            files = ListPool<FileMeta>.Pop();
            remainFiles = DictionaryPool<string, int>.Pop();
            this.streamAssets = streamAssets;

            // Joins the JobManager finish chain, so OnJobFinish runs on whichever thread calls
            // JobManager.Update, once for every finished job of any kind.
            JobManager.Instance.onfinish += OnJobFinish;
        }

        public IEnumerator Prepare()
        {

            // The first two local version values go into the cVersion and eVersion query
            // parameters.
            var versions = VersionManager.Instance.GetLocalVersions();
            // 获取服务器清单
            var uri = string.Format("{0}/{1}/{2}?cVersion={3}&eVersion={4}",
                    AppConst.FtpPath,
                    AppConst.BranchName,
                    AppConst.ManifestName,
                    versions[0], versions[1]);
            while (true)
            {
                Logger.Info("Begin DownLoad mainfest {0}", uri);
                using (www request = www.Get(uri))
                {
                    yield return request.SendWebRequest();

                    // On an HTTP or network error the coroutine stops without retrying, ready
                    // stays false and onready is not called.
                    if (request.isHttpError || request.isNetworkError)
                    {
                        ErrorSystem.Set(ErrorSystemOption.NetWorkErr, request.error);
                        Logger.LogWarning(request.error);
                        yield break;
                    }
                    else
                    {
                        byte[] data = request.downloadHandler.data;
                        Logger.Info(string.Format("DownLoad mainfest Success, size: {0}", data.Length));
                        // Anything thrown inside this block, including from ParseServerVersion or
                        // the onready handler, is reported as ManifestParseErr.
                        try
                        {
                            data = CompressUtils.LZ4_Decompress(data);
                            var json = JsonUtils.Load(Encoding.UTF8.GetString(data)); // versions + data
                            var manifest = ResourceManifest.ParseString(json["abfiles"].ToString());
                            // ready becomes true before the server version is parsed and before
                            // onready runs, so IsReady already returns true inside the handler.
                            this.ready = true;

                            VersionManager.Instance.ParseServerVersion(json["version"]);

                            Logger.Info("DownLoad OnReady");
                            // onready is invoked without a null check, so it must be assigned
                            // before the manifest download completes.
                            onready(manifest);
                            yield break;
                        }
                        catch (Exception e)
                        {
                            ErrorSystem.Set(ErrorSystemOption.ManifestParseErr, e.Message);
                            Logger.LogWarning("parse manifest exception [{0}] [{1}]", e.Message, e.StackTrace);
                            yield break;
                        }
                    }
                }
            }
        }

        public bool IsReady()
        {
            return this.ready;
        }

        public bool IsLoaded(string name)
        {
            // Reports true for any name absent from remainFiles, including names never registered;
            // DownBack, ReDownLoad and OnDownLoad maintain that map.
            return !remainFiles.ContainsKey(name);
        }

        /// <summary>
        /// Marks the file in flight, flags it high when asked, and queues either a copy from the
        /// stream assets or a download; Dictionary.Add throws if the long name is already in
        /// loading, so DownLoad and ReDownLoad check that first.
        /// </summary>
        private void LoadEx(FileMeta fm, bool high)
        {
            var longName = fm.GetLongName();
            loading.Add(longName, true);
            if (high)
            {
                highLoads.Add(longName, true);
            }
            if (streamAssets.ContainsKey(longName))
            {
                JobManager.Instance.AddJob(Job.CopyAPK(longName)); // copy apk asset
            }
            else
            {
                JobManager.Instance.AddJob(Job.DownLoad(fm)); // download file 
            }
        }

        public void DownBack(List<FileMeta> files)
        {
            for (var i = 0; i < files.Count; i++)
            {
                var f = files[i];
                var longName = f.GetLongName();
                this.files.Add(f);
                // log files remain
                remainFiles.Add(longName, i);
                // Background files start only while fewer than 8 jobs are in flight: with 3
                // already loading, the first 5 of this batch start and the rest wait for
                // OnDownLoad to pull them from files.
                if (AppConst.BackDownLoad && loading.Count < 8)
                {
                    LoadEx(f, false);
                }
            }
        }

        /// <summary>
        /// Puts the file back into remainFiles so IsLoaded reports false, then queues it as a high
        /// request unless a job for it is already in flight.
        /// </summary>
        public void ReDownLoad(FileMeta fileMeta)
        {
            var longName = fileMeta.GetLongName();
            if (!remainFiles.ContainsKey(longName))
            {
                remainFiles.Add(longName, 0);
            }
            if (loading.ContainsKey(longName))
            {
                return;
            }
            LoadEx(fileMeta, true);
        }

        public void DownLoad(FileMeta meta)
        {
            var longName = meta.GetLongName();
            Logger.Assert(!IsLoaded(longName), "{0} loaded", longName);
            if (loading.ContainsKey(longName))
            {
                return;
            }
            LoadEx(meta, true);
        }
        /// <summary>
        /// External downloads are keyed by URL in the same loading and highLoads maps and never
        /// enter remainFiles, so IsLoaded is unaffected by them.
        /// </summary>
        public void DownRemote(RemoteMeta meta)
        {
            var url = meta.url;
            if (loading.ContainsKey(url))
            {
                return;
            }
            loading.Add(url, true);
            highLoads.Add(url, true);
            JobManager.Instance.AddJob(Job.DownExtern(meta));
        }

        /// <summary>
        /// Only DOWNEXTERN and DOWNLOAD jobs change this manager's state; JobWorker hands a
        /// download back for finishing only on success and re-queues failures, so no failed
        /// download arrives here.
        /// </summary>
        private void OnJobFinish(Job job)
        {
            switch (job.kind)
            {
                case JobKind.DOWNEXTERN:
                    OnDownExtern(job);
                    break;
                case JobKind.DOWNLOAD:
                    OnDownLoad(job);
                    break;
            }
        }

        private void OnDownExtern(Job job)
        {
            var url = job.remoteMeta.url;
            loading.Remove(url);
            highLoads.Remove(url);
            onfinish(url);
        }

        private void OnDownLoad(Job job)
        {
            var fileMeta = job.fileMeta;
            var longName = fileMeta.GetLongName();
            loading.Remove(longName);
            remainFiles.Remove(longName);
            // Listeners get fileMeta.name, not the md5-prefixed long name used as the key
            // everywhere else in this class.
            onfinish(fileMeta.name);
            // A finished background file starts at most one more, so the number of background jobs
            // in flight holds steady until files runs out.
            if (!highLoads.ContainsKey(longName))
            {
                if (!AppConst.BackDownLoad)
                    return;
                // find need load filemeta
                FileMeta need = null;
                // The scan skips entries already done or in flight, such as ones DownBack started
                // directly or ones requested through DownLoad.
                while (nextBackIndex < files.Count)
                {
                    var f = files[nextBackIndex++];
                    var nextLongName = f.GetLongName();
                    if (IsLoaded(nextLongName) || loading.ContainsKey(nextLongName))
                        continue;
                    need = f;
                    break;
                }
                if (need != null)
                {
                    LoadEx(need, false);
                }
            }
            else
            {
                highLoads.Remove(longName);
            }
        }
    }
}
