/*
 * Times named operations grouped by kind. BeginSample pushes a start time; EndSample pops the
 * latest one and adds the elapsed milliseconds and one call to the totals for that kind and name.
 * Start times form a stack per name, so nested samples of the same name pair each end with the
 * most recent begin. Dictionaries and lists come from pools and go back to them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace AlteZo
{
    public class ResourceProfile : Singleton<ResourceProfile>
    {
        private struct SampleInfo
        {
            public string name;
            public uint count;
            public double time;
        }
        /// <summary>
        /// Accumulated totals: kind → name → count and summed milliseconds.
        /// </summary>
        Dictionary<string, Dictionary<string, SampleInfo>> infos;

        /// <summary>
        /// Pending start times per kind and name, with the newest last.
        /// </summary>
        Dictionary<string, Dictionary<string, List<DateTime>>> times;

        public ResourceProfile() : base()
        {
            this.infos = DictionaryPool<string,
                Dictionary<string, SampleInfo>>.Pop();
            this.times = DictionaryPool<string,
                Dictionary<string, List<DateTime>>>.Pop();
        }

        public void BeginSample(string kind, string name)
        {
            if (!AppConst.EnableProfile)
                return;
            if (!this.times.TryGetValue(kind,
                out var dic))
            {
                dic = DictionaryPool<string, List<DateTime>>.Pop();
                this.times.Add(kind, dic);
            }
            if (!dic.TryGetValue(name, out var starts))
            {
                starts = ListPool<DateTime>.Pop();
                dic.Add(name, starts);
            }
            starts.Add(DateTime.Now);
        }

        /// <summary>
        /// Returns -1 when no begin is pending. Otherwise it pops the newest start; when that was
        /// the only one, the entry is removed and its list goes back to ListPool. Example: begins
        /// at 0 ms and 5 ms, then ends at 8 ms and 10 ms, give 3 and then 10.
        /// </summary>
        public double GetTime(string kind, string name)
        {
            if (!this.times.TryGetValue(kind, out var dic))
            {
                return -1;
            }

            if (!dic.TryGetValue(name, out var starts))
            {
                return -1;
            }

            var last = starts[starts.Count - 1];
            double delta = (DateTime.Now - last).TotalMilliseconds;
            if (starts.Count > 1)
            {
                starts.RemoveAt(starts.Count - 1);
                return delta;
            }
            dic.Remove(name);
            ListPool<DateTime>.Push(starts);
            return delta;
        }

        public void EndSample(string kind, string name)
        {
            if (!AppConst.EnableProfile)
                return;
            var delta = GetTime(kind, name);
            if (delta < 0)
            {
                Logger.LogWarning("EndSample [%s %s] Loss BeginSample", kind, name);
                return;
            }

            if (!this.infos.TryGetValue(kind, out var dic))
            {
                dic = DictionaryPool<string, SampleInfo>.Pop();
                this.infos.Add(kind, dic);
            }

            // SampleInfo is a struct, so info is a copy and must be written back to dic to keep
            // the update.
            if (dic.TryGetValue(name, out var info))
            {
                info.count++;
            }
            else
            {
                info = new SampleInfo();
                info.name = name;
                info.count = 1;
                info.time = 0;
            }
            info.time += delta;
            dic[name] = info;
        }

        /// <summary>
        /// Returns both outer dictionaries to their pools and drops the references.
        /// </summary>
        public override void Dispose()
        {
            DictionaryPool<string, Dictionary<string, SampleInfo>>.Push(this.infos);
            this.infos = null;

            DictionaryPool<string, Dictionary<string, List<DateTime>>>.Push(this.times);
            this.times = null;
        }
    }

}
