/*
 * Describes one bundle file from the manifest and converts it to and from a single pipe-separated
 * line: name|md5|len|user|loaded|offset|files, with files joined by '*'. ToString and ParseString
 * mirror each other field for field, and crc is not part of the line. The long name, md5 followed
 * by name, is the key and remote file name the download code uses.
 */
using System;

namespace AlteZo
{
    public class FileMeta
    {
        public string name;
        string longName;
        public string md5;
        public uint crc;
        public ulong offset;
        public uint len;
        //lazy load
        public bool user;

        public bool loaded;
        public string[] files;

        /// <summary>
        /// Built once and cached: md5 "abc" with name "ui" gives "abcui", and later changes to md5
        /// or name do not update it.
        /// </summary>
        public string GetLongName()
        {
            if (longName != null)
                return longName;
            longName = md5 + name;
            return longName;
        }

        public string GetLanguage()
        {
            // 属于bigres语种
            var slot = ResourceManager.Instance.manifest.GetSlotByABName(name);
            return slot.GetLanguage();
        }

        public override string ToString()
        {
            var sb = Const.sb;
            sb.Length = 0;

            sb.Append(name);
            sb.Append("|");
            sb.Append(md5);
            sb.Append("|");
            sb.Append(len);
            sb.Append("|");
            sb.Append(user ? "1" : "0");
            sb.Append("|");
            sb.Append(loaded ? "1" : "0");
            sb.Append("|");
            sb.Append(offset);
            sb.Append("|");
            if (files != null)
            {
                var n = files.Length;
                for (var i = 0; i < n; i++)
                {
                    sb.Append(files[i]);
                    if (i != n - 1) sb.Append("*");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Needs at least seven fields; an empty seventh field becomes Const.string0, and a
        /// non-numeric len or offset makes Parse throw.
        /// </summary>
        public static FileMeta ParseString(string line)
        {
            var fm = new FileMeta();
            var args = line.Split('|');
            fm.name = args[0];
            fm.md5 = args[1];
            fm.len = uint.Parse(args[2]);
            fm.user = args[3] == "1";
            fm.loaded = args[4] == "1";
            fm.offset = ulong.Parse(args[5]);
            fm.files = args[6] == "" ? Const.string0 : args[6].Split('*'); // 懒加载只拆分附带材质是否已加载
            return fm;
        }

        internal string GetFullPath()
        {
            return ResourceManager.Instance.manifest.GetFullPathByABName(this.name);
        }
    }
}
