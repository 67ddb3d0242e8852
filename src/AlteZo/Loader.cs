/*
 * Tracks a batch of resource handles and runs one callback once all of them have loaded. Handles
 * enter `handles` through Load, LoadGroup and Listen, or, between BeginRecord and EndRecord,
 * through the manager's onLoadResource event. A handle moves into `finishs` when it is already
 * Ready on entry or when the manager raises onLoadedResource for it. CheckFinish, run from
 * OnFinish and Update, fires the callback once `finishs` has caught up with `handles`, then clears
 * both. The progress, count and size queries read the same two dictionaries and count each path
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XLua;

namespace AlteZo
{
	/// <summary>
	/// 用于资源记录管理的类
	/// </summary>
	[LuaCallCSharp(XLua.GenFlag.No)]
	public class Loader 
	{
		/// <summary>
		/// One-shot completion callback; it is cleared after it runs and on Dispose.
		/// </summary>
		private System.Action _func;

		/// <summary>
		/// Handles this loader waits on; the value is always 1, so the dictionary acts as a set.
		/// </summary>
		private Dictionary<ResHandle, int> handles;
		/// <summary>
		/// Handles from `handles` that are known to be loaded; CheckFinish compares its count
		/// against `handles`.
		/// </summary>
		private Dictionary<ResHandle, int> finishs;
		/// <summary>
		/// Distinct paths in first-request order, allocated only by BeginRecord(true).
		/// </summary>
		private List<string> ress;
		private bool recorded;
		private bool order;
		private string name;
		/// <summary>
		/// Number of handles dropped by DelResHandle; GetProgress and GetFinishedCount count them
		/// as finished.
		/// </summary>
		private int desertn;
		/// <summary>
		/// 只能OnFinish设置一次
		/// </summary>
		public Loader(string name)
		{
			desertn = 0;
			finishs = DictionaryPool<ResHandle, int>.Pop();
			handles = DictionaryPool<ResHandle, int>.Pop();
			// Subscribed before any load, so completions of handles added later are recorded.
			ResourceManager.Instance.onLoadedResource += onLoadedResource;
			recorded = false;
			order = false;
			ResourceManager.Instance.RegLoader(this);
			this.name = name;
		}


		public void OnFinish(Action func)
		{
			// A second OnFinish while a callback is still pending asserts; once the callback has
			// run, `_func` is null and a new one may be set.
			Logger.Assert(_func == null, "Can not OnFinish twices");
			_func = func;
			// With nothing pending, for example an empty loader where 0 >= 0, the callback runs at
			// once.
			CheckFinish();
		}

		public void SetLast()
		{
			ResourceManager.Instance.SetLast(this);
		}

		public void CheckFinish()
		{
			if (_func == null)
				return;
			if (finishs.Count >= handles.Count)
			{
				if (AppConst.CheckLoader)
				{
					foreach (KeyValuePair<ResHandle, int> kv in handles)
					{
						var res = kv.Key;
						if (!kv.Key.Ready())
							Logger.LogError("{0} Call Finish When Has {1} Not Ready", name, res.GetPath());
					}
				}
				// Both sets are cleared before the callback, so handles added inside the callback
				// start a new batch.
				handles.Clear();
				finishs.Clear();
				_func();
				_func = null;
			}
		}

		public void Update()
		{
			// onLoadedResource only records completions, so the callback fires only from here or
			// from OnFinish.
			CheckFinish();
		}

			/// <summary>
			/// 调试用，主动删除ResourceHandle
			/// </summary>
			public void DelResHandle(ResHandle resHandle)
		{
			// Unknown handles are ignored, so `desertn` counts only handles this loader tracked.
			if (handles.ContainsKey(resHandle))
			{
				handles.Remove(resHandle);
				if (finishs.ContainsKey(resHandle))
					finishs.Remove(resHandle);
				desertn++;
			}
		}

		public double GetProgress()
		{
			int total = handles.Count;
			// An empty loader reports full progress.
			if (total == 0)
				return 1;
			// Example: 4 handles with 1 finished gives 0.25; after DelResHandle drops an
			// unfinished one, total is 3 and desertn is 1, giving (1+1)/(3+1) = 0.5.
			return (finishs.Count + desertn)*1.0/(total + desertn);
		}

		public int GetFinishedCount()
		{
			return finishs.Count + desertn;
		}

		public long GetFinishedSize()
		{
			long size = 0;
			// Pooled set of paths already summed, so several handles on one path add its size
			// once; it goes back to the pool before returning.
			Dictionary<string, int> hash = DictionaryPool<string, int>.Pop();
			foreach (KeyValuePair<ResHandle, int> kv in handles)
			{
				var res = kv.Key;
				string path = res.GetPath();
				if (!hash.ContainsKey(path) && res.Ready())
				{
					hash.Add(path, 1);
					size += res.GetSize();
				}
			}
			DictionaryPool<string, int>.Push(hash);
			return size;
		}

		public long GetSize()
		{
			long size = 0;
			Dictionary<string, int> hash = DictionaryPool<string, int>.Pop();
			foreach (KeyValuePair<ResHandle, int> kv in handles)
			{
				var res = kv.Key;
				string path = res.GetPath();
				if (!hash.ContainsKey(path))
				{
					hash.Add(path, 1);
					size += res.GetSize();
				}
			}
			DictionaryPool<string, int>.Push(hash);
			return size;
		}

		public int GetTotalCount()
		{
			return handles.Count;
		}

		public string[] GetResources()
		{
			// With order recording, returns `ress` in first-request order; otherwise returns the
			// distinct paths of the current handles.
			Logger.Assert(recorded, "can not call GetResource without beginrecord");
			if (ress != null)
				return ress.ToArray();
			Dictionary<string, int> total = DictionaryPool<string, int>.Pop(handles.Count);
			foreach (var h in handles)
			{
				string path = h.Key.GetPath();
				if (!total.ContainsKey(path))
					total.Add(path, 1);
				else
					total[path]++;
			}
			return total.Keys.ToArray();
		}

		public ResHandle Load(string file)
		{
			// A handle already tracked is not added twice; one that is already Ready counts as
			// finished without waiting for the event.
			var handle = ResourceManager.Instance.AsyncLoadAsset(file);
			if (!handles.ContainsKey(handle))
			{
				handles.Add(handle, 1);
				if (handle.Ready())
					finishs.Add(handle, 1);
			}
			return handle;
		}

		/// <summary>
		/// 使用正则表达式提前加载Bundle
		/// </summary>
		public ResHandle[] LoadGroup(string pattern)
		{
			var hash = DictionaryPool<string, int>.Pop(512);
			// The manifest fills `hash` with the names matching `pattern`, with no language given.
			ResourceManager.Instance.manifest.GetNames(pattern, hash, null);
			List<ResHandle> list = ListPool<ResHandle>.Pop(hash.Count);
			foreach (var kv in hash)
			{
				var handle = ResourceManager.Instance.AsyncLoadAsset(kv.Key);
				// Indexer assignment tolerates handles that are already tracked, unlike Load's
				// Add.
				handles[handle] = 1;
				list.Add(handle);
				if (handle.Ready())
					finishs[handle] = 1;
			}
			DictionaryPool<string, int>.Push(hash);
			var ret = list.ToArray();
			ListPool<ResHandle>.Push(list);
			return ret;
		}

		/// <summary>
		/// 使用正则表达式提前加载Bundle
		/// </summary>
		public ResHandle[] LoadGroup(string pattern, string lang)
		{
			var hash = DictionaryPool<string, int>.Pop(512);
			ResourceManifest manifest = ResourceManager.Instance.manifest;
			manifest.GetNames(pattern, hash, lang);
			List<ResHandle> list = ListPool<ResHandle>.Pop(hash.Count);

			// The language is set only around this loop and reset to null afterwards, so it
			// applies just to these AsyncLoadAsset calls.
			manifest.SetCurrentLanguage(lang);
			foreach (var kv in hash)
			{
				var handle = ResourceManager.Instance.AsyncLoadAsset(kv.Key);
				handles[handle] = 1;
				list.Add(handle);
				if (handle.Ready())
					finishs[handle] = 1;
			}

			manifest.SetCurrentLanguage(null);
			DictionaryPool<string, int>.Push(hash);
			var ret = list.ToArray();
			ListPool<ResHandle>.Push(list);
			return ret;
		}

		// 添加已经完成加载的记录
		private void onLoadedResource(ResHandle resHandle)
		{
			// Completion events for handles owned by other loaders are ignored.
			if (handles.ContainsKey(resHandle))
				finishs.Add(resHandle, 1);
		}

		//移除引用
		public void UnLoad(ResHandle handle)
		{
			// Only pending handles are dropped; removing one lowers the total, so CheckFinish no
			// longer waits for it.
			if (handle.Ready())
				return;
			if (!handles.ContainsKey(handle))
				return;
			handles.Remove(handle);
		}

		/// <summary>
		/// 开始记录请求
		/// 不能用于嵌套
		/// </summary>
		/// <param name="order">是否记录资源的加载顺序</param>
		public void BeginRecord(bool order)
		{
			// Recording cannot be nested.
			Logger.Assert(!recorded, "BeginRecord Already");
			recorded = true;
			this.order = order;
			if (order)
				ress = ListPool<string>.Pop(32);
			// While recording, every handle the manager announces is adopted as pending.
			ResourceManager.Instance.onLoadResource += onLoadResource;
		}

		// 收集Loadasset触发的 resHandle
		private void onLoadResource(ResHandle resHandle)
		{
			if (!handles.ContainsKey(resHandle))
				handles.Add(resHandle, 1);
			if (ress != null)
			{
				var path = resHandle.GetPath();
				// A linear search keeps only the first occurrence of each path, which preserves
				// request order.
				if (!ress.Contains(path))
					ress.Add(path);
			}
		}

		/// <summary>
		/// 注销记录请求
		/// </summary>
		public void EndRecord()
		{
			Logger.Assert(recorded, "Not BeginRecord Yet");
			recorded = false;
			ResourceManager.Instance.onLoadResource -= onLoadResource;
		}

		public void Listen(ResHandle resHandle)
		{
			// Ready or already tracked handles are skipped; Listen only waits and does not start a
			// load.
			if (resHandle.Ready())
				return;
			if (handles.ContainsKey(resHandle))
				return;
			handles.Add(resHandle, 1);
		}

		public long GetDownSize()
		{
			long size = 0;
			var hash = DictionaryPool<string, int>.Pop();
			var sizes = DictionaryPool<string, uint>.Pop();
			foreach (var kv in handles)
			{
				var res = kv.Key;
				// Only handles not yet loaded contribute; each one fills `sizes` with per-key
				// download sizes.
				if (res.IsLoaded())
					continue;
				res.GetDownSize(sizes);
				foreach (var size_kv in sizes)
				{
					// Each key is summed once across all handles, so an entry shared by several
					// handles is not counted twice.
					if (!hash.ContainsKey(size_kv.Key))
					{
						hash.Add(size_kv.Key, 1);
						size += size_kv.Value;
					}
				}
				// `sizes` is reused for the next handle.
				sizes.Clear();
			}
			DictionaryPool<string, int>.Push(hash);
			DictionaryPool<string, uint>.Push(sizes);
			return size;
		}

		private bool disposed;
		public void Dispose ()
		{
			if (AppConst.LogLoad)
				Logger.Info("Loader destructor is called!");
			// Asserts when recording is still active, yet the branch below still ends the
			// recording.
			Logger.Assert(!recorded, "Lack Of EndRecord");
			if (disposed)
				return;
			GC.SuppressFinalize(this);
			disposed = true;
			if (recorded)
			{
				EndRecord();
				Logger.LogWarning("Lack Of EndRecord", name ?? "");
			}
			if (ress != null)
			{
				ListPool<string>.Push(ress);
				ress = null;
			}
			ResourceManager.Instance.onLoadedResource -= onLoadedResource;
			ResourceManager.Instance.UnregLoader(this);
			// `handles` is returned to the pool.
			DictionaryPool<ResHandle, int>.Push(handles);
			handles = null;
			_func = null;
		}

		/// <summary>
		/// Fallback cleanup when Dispose was never called explicitly.
		/// </summary>
		~Loader()
		{
			Dispose();
		}
	}
}
