/*
 * Keeps the persistent index of downloaded remote files, keyed by url, with one RemoteMeta per url
 * holding its time, loaded flag and hashed file name. LoadLocal reads the manifest text, falling
 * back to the temp file, which it then renames into place. On load it drops expired entries and
 * reconciles the index with the files in remotePath. With no manifest, or when parsing fails, it
 * starts empty and clears the cache directory. LoadFinish records a completed download; Save
 * writes the text through JobManager, but only after RemoteManifestSaveTime has passed since the
 * last change.
 */
using System.Collections.Generic;
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

using Core;

namespace AlteZo
{
	public class RemoteManifest
	{
		private Dictionary<string, RemoteMeta> metas;
		/// <summary>
		/// Time of the latest LoadFinish; MinValue means there is nothing unsaved.
		/// </summary>
		private DateTime dirty;

		public RemoteManifest()
		{
			metas = DictionaryPool<string, RemoteMeta>.Pop();
		}

		public RemoteManifest(Dictionary<string, RemoteMeta> metas)
		{
			this.metas = metas;
		}

		public static RemoteManifest ParseString(string content)
		{
			var lines = content.Split(Const.linesep, StringSplitOptions.RemoveEmptyEntries);
			// The first line is a declared count; the loop stops at that count or at the last
			// line, whichever comes first.
			int length = Int32.Parse(lines[0]);
			Dictionary<string, RemoteMeta> metas = DictionaryPool<string, RemoteMeta>.Pop();
			for (int i = 0; i < length && i + 1 < lines.Length; i++)
			{
				var meta = RemoteMeta.ParseString(lines[i + 1]);
				// Expired entries are dropped when loading; parsed entries count as loaded.
				if (!meta.CheckExpire())
					metas.Add(meta.url, meta);
			}
			return new RemoteManifest(metas);
		}

		public override string ToString()
		{
			// Uses Const.sb2 because RemoteMeta.ToString, called inside the loop, reuses Const.sb.
			var sb = Const.sb2;
			sb.Length = 0;
			// The header holds the count of all entries, but only loaded entries are written;
			// ParseString's loop bound copes with fewer lines.
			sb.AppendLine(metas.Count.ToString());
			foreach (var kv in metas)
			{
				if (kv.Value.loaded)
					sb.AppendLine(kv.Value.ToString());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Two-way reconciliation. Example: entries for urls A and B with files hash(A) and X on
		/// disk; B's entry is removed and X is deleted.
		/// </summary>
		private void CheckLocal()
		{
			string path = AppConst.remotePath;
			var files = Directory.GetFiles(path, "*.*");
			Dictionary<string, int> localFiles = DictionaryPool<string, int>.Pop();
			for (int i = 0; i < files.Length; i++)
			{
				var name = Path.GetFileName(files[i]);
				// The manifest file and its temp file are never treated as cache files.
				if (name != AppConst.RemoteManifestName && name != AppConst.RemoteManifestTmp)
					localFiles.Add(name, 1);
			}

			Dictionary<string, bool> dels = DictionaryPool<string, bool>.Pop();
			foreach (var kv in metas)
			{
				string name = kv.Value.GetFileName();
				if (!localFiles.ContainsKey(name))
					dels.Add(kv.Key, true);
				else
					localFiles.Remove(name);
			}
			// Removals are deferred because `metas` cannot change while it is being enumerated.
			foreach (var kv in dels)
			{
				metas.Remove(kv.Key);
			}
			DictionaryPool<string, bool>.Push(dels);

			foreach (var kv in localFiles)
			{
				File.Delete(path + "/" + kv.Key);
			}
			DictionaryPool<string, int>.Push(localFiles);
		}

		public static RemoteManifest LoadLocal()
		{
			// 确定配置文件的来源
			string content;
			if (File.Exists(AppConst.RemoteManifestPath))
			{
				content = File.ReadAllText(AppConst.RemoteManifestPath);
			}
			else if (File.Exists(AppConst.RemoteManifestTmpPath))
			{
				content = File.ReadAllText(AppConst.RemoteManifestTmpPath);
				Core.FileStreamNI.fsni_rename(AppConst.RemoteManifestTmpPath, AppConst.RemoteManifestPath);
			}
			else
			{
				// Without any manifest, the existing cache files cannot be accounted for, so the
				// directory is created or emptied.
				if (!Directory.Exists(AppConst.remotePath))
					Directory.CreateDirectory(AppConst.remotePath);
				else
				{
					string[] files = Directory.GetFiles(AppConst.remotePath, "*.*");
					for (int i = 0; i < files.Length; i++)
					{
						File.Delete(files[i]);
					}
				}
				return new RemoteManifest();
			}
			try
			{
				var manifest = ParseString(content);
				manifest.CheckLocal();
				return manifest;
			}
			catch (System.Exception e)
			{
				// A manifest that fails to parse discards the whole cache.
				string[] files = Directory.GetFiles(AppConst.remotePath, "*.*");
				for (int i = 0; i < files.Length; i++)
				{
					File.Delete(files[i]);
				}
				Logger.LogWarning("LoadLocal Failed : {0}", e.Message);
				return new RemoteManifest();
			}
		}

		public bool IsLoaded(string url)
		{
			// A url counts as loaded only with an entry, its loaded flag set and its file present
			// on disk.
			return metas.ContainsKey(url) && metas[url].loaded && File.Exists(AppConst.remotePath + "/" + metas[url].GetFileName());
		}

		// 表征下载开始，设置url，并不加载
		public RemoteMeta LoadBegin(string url)
		{
			// An existing entry is returned unchanged; a new one starts as not loaded.
			if (!metas.ContainsKey(url))
				metas.Add(url, new RemoteMeta(url, DateTime.Now, false));
			return metas[url];
		}

		// 表征下载完成，更新url的描述信息
		public void LoadFinish(string url)
		{
			if (!metas.ContainsKey(url))
				metas.Add(url, new RemoteMeta(url, DateTime.Now, true));
			else
			{
				metas[url].time = DateTime.Now;
				metas[url].loaded = true;
			}
			// Marks unsaved changes. Save then writes only once RemoteManifestSaveTime has passed,
			// so the call just below normally does nothing and a later Save writes the file.
			dirty = DateTime.Now;
			Save();
		}

		public RemoteMeta GetMeta(string url)
		{
			return metas[url];
		}

		// 通过url哈希键获得其对于的文件名
		public string GetFileName(string url)
		{
			return metas[url].GetFileName();
		}

		public void Save()
		{
			if (AppConst.RemoteManifestNoSave)
				return;
			if (dirty.Equals(DateTime.MinValue))
				return;
			if (dirty + AppConst.RemoteManifestSaveTime <= DateTime.Now)
			{
				Logger.Info("SaveRemote {0}", DateTime.Now.ToString());
				JobManager.Instance.AddHighJob(Job.SaveFile(AppConst.RemoteManifestPath, ToString()));
				// Cleared after queuing the job, so the next Save does nothing until a new change.
				dirty = DateTime.MinValue;
			}
		}

		public void Dispose()
		{
			DictionaryPool<string, RemoteMeta>.Push(metas);
			metas = null;
		}
	}

	// 描述每个url对应的文件的信息
	public class RemoteMeta
	{
		public string url;
		public string filename;
		public DateTime time;
		public int size;

		// 表征当前是否已经加载
		public bool loaded;

		public RemoteMeta(string url, DateTime time, bool loaded)
		{
			this.url = url;
			this.time = time;
			this.loaded = loaded;
			this.filename = null;
		}

		public string GetFileName()
		{
			// Computed once and cached: 32 uppercase hex digits of the MD5 of the url's UTF-8
			// bytes, plus the url's extension, for example ".ogg".
			if (filename == null)
			{
				var bytes = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(url));
				var sb = Const.sb;
				sb.Length = 0;
				for (int i = 0; i < bytes.Length; i++)
				{
					sb.AppendFormat("{0:X2}", bytes[i]);
				}
				string extensionName = Path.GetExtension(url);
				if (extensionName != null)
					sb.Append(extensionName);
				filename = sb.ToString();
			}
			return filename;
		}

		public bool CheckExpire()
		{
			// An entry expires once RemoteFreshTime has passed since its time.
			return time + AppConst.RemoteFreshTime <= DateTime.Now;
		}

		/// <summary>
		/// 这里是为了 存remote.manifest 的时候存储的格式
		/// </summary>
		public override string ToString()
		{
			var sb = Const.sb;
			sb.Length = 0;
			sb.Append(url);
			sb.Append("|");
			// The time is written in DateTime's default text form, which DateTime.Parse reads back
			// in ParseString.
			sb.Append(time);
			return sb.ToString();
		}

		/// <summary>
		/// 从 remote.manifest 文件中解析行 成 metainfo
		/// </summary>
		public static RemoteMeta ParseString(string line)
		{
			var infos = line.Split('|');
			// A line without '|' throws here; LoadLocal catches that and resets the cache.
			return new RemoteMeta(infos[0], DateTime.Parse(infos[1]), true);
		}
	}
}
