/*
 * Serves the built-in Resources index for one language through IManifestSlot. It maps lower-case
 * names to resource paths, and maps atlas member names to an atlas folder whose own entry gives
 * the path. It supports lookups, name listing and writing itself back in the layout
 * ResourceManifest.ReadIndexSlot reads. Bundle, download, merge and repair operations throw
 * NotSupportedException, sizes report zero and every path counts as loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlteZo
{
    public class ResourceManifestSlot : IManifestSlot
    {
        string lang;
        /// <summary>
        /// Inverted from the constructor input so that it maps member name to folder, both
        /// lower-cased.
        /// </summary>
        Dictionary<string, string> atlas;
        Dictionary<string, string> name2path;

        public ResourceManifestSlot(string lang,
            Dictionary<string, string> name2path,
            Dictionary<string, string[]> atlas)
        {
            this.lang = lang;
            this.name2path = name2path;
            // Example: the entry "Icons" → ["A", "B"] becomes "a" → "icons" and "b" → "icons". A
            // member listed under two folders makes Add throw.
            this.atlas = new Dictionary<string, string>();
            foreach (var kv in atlas)
            {
                var folder = kv.Key;
                var names = kv.Value;
                for (int i = 0; i < names.Length; i++)
                {
                    this.atlas.Add(names[i].ToLower(), folder.ToLower());
                }
            }
        }

        public void CheckLocal()
        {
            throw new NotSupportedException();
        }

        public bool Contains(string name)
        {
            Logger.Assert(name == name.ToLower(),
                   "argument name {0} must be lower case", name);
            // An atlas member counts as present even when it has no name2path entry of its own.
            if (this.atlas != null
                && this.atlas.TryGetValue(name, out string folder))
                return true;

            return name2path.ContainsKey(name);
        }

        /// <summary>
        /// Always false, so ResourceManifest's bundle-name lookups never choose this slot.
        /// </summary>
        public bool ContainsAB(string abName)
        {
            return false;
        }

        public bool ContainsPath(string path)
        {
            // Only the lower-cased file name of the path is compared, so the directory part is
            // ignored.
            var name = Path.GetFileName(path).ToLower();
            return this.name2path.ContainsKey(name);
        }

        public void Del()
        {
            throw new NotSupportedException();
        }

        public void DelAB(string abName)
        {
            throw new NotSupportedException();
        }

        public string GetABName(string name)
        {
            throw new NotSupportedException();
        }

        public void DelLongNames(HashSet<string> longNames)
        {
            throw new NotSupportedException();
        }

        public string GetABNameByPath(string path)
        {
            throw new NotSupportedException();
        }

        public uint GetCrc(string abName)
        {
            throw new NotSupportedException();
        }

        public ulong GetOffset(string abName)
        {
            throw new NotSupportedException();
        }

        public string[] GetDepend(string abName)
        {
            throw new NotSupportedException();
        }

        public List<string> GetDepended(string abName)
        {
            throw new NotSupportedException();
        }

        public FileMeta GetFileMeta(string abName)
        {
            throw new NotSupportedException();
        }

        public uint GetFinishedSize()
        {
            throw new NotSupportedException();
        }

        public string GetLanguage()
        {
            return this.lang;
        }

        public string GetLongName(string abName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Adds every key ending with pattern. Dictionary.Add throws if files already holds that
        /// key, for example when "common" and the language slot share a name through
        /// ResourceManifest.GetNames.
        /// </summary>
        public void GetNames(string pattern, Dictionary<string, int> files)
        {
            foreach (var kv in this.name2path)
            {
                var key = kv.Key;
                if (key.EndsWith(pattern))
                    files.Add(key, 1);
            }
        }

        public string GetPath(string name)
        {
            Logger.Assert(name == name.ToLower(),
                   "argument name {0} must be lower case", name);

            // An atlas member resolves to its folder's path, so the folder must be a key in
            // name2path or the indexer throws KeyNotFoundException.
            if (this.atlas != null
                && this.atlas.TryGetValue(name, out string folder))
                return this.name2path[folder];

            return this.name2path[name];
        }

        public long GetSizeByPath(string path)
        {
            return 0;
        }

        public uint GetTotalSize()
        {
            return 0;
        }

        public bool IsLoadedByPath(string path)
        {
            return true;
        }

        public void GetDownSize(string path, Dictionary<string, uint> sizes)
        {

        }

        public void LoadFinish(string abName)
        {
            throw new NotSupportedException();
        }

        public void Merge(IManifestSlot newslot,
            List<FileMeta> metas)
        {
            throw new NotSupportedException();
        }

        public void Repair(List<FileMeta> ress)
        {
            throw new NotSupportedException();
        }

        public void DownLoad(List<FileMeta> files)
        {

        }

        public void SaveCsv(FileStream f)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes language, entry count and "name=path" lines, then the atlas regrouped by folder.
        /// Example: "a" → "icons" and "b" → "icons" become the count 1 and the line "icons:a*b".
        /// Names and folders come out lower-cased because the constructor lowered them.
        /// </summary>
        public void ToString(StringBuilder sb)
        {
            sb.AppendLine(this.lang);
            sb.AppendLine(this.name2path.Count.ToString());
            foreach (var kv in this.name2path)
            {
                sb.AppendLine(kv.Key + "=" + kv.Value);
            }
            var folder2names = new Dictionary<string, List<string>>();
            foreach (var kv in atlas)
            {
                var name = kv.Key;
                var folder = kv.Value;
                if (!folder2names.ContainsKey(folder))
                {
                    var names = new List<string>();
                    names.Add(name);
                    folder2names.Add(folder, names);
                }
                else folder2names[folder].Add(name);
            }
            sb.AppendLine(folder2names.Count.ToString());
            foreach (var kv in folder2names)
            {
                sb.AppendLine(kv.Key + ":" + string.Join("*", kv.Value.ToArray()));
            }
        }

        public void Adapt(List<string> names)
        {
            throw new NotSupportedException();
        }

        public List<FileMeta> GetFileMetas()
        {
            throw new NotSupportedException();
        }
    }
}
