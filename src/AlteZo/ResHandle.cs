/*
 * Represents one caller's claim on a resource: its name, LoadType, loaded `obj`, optional `args`,
 * and an IRefInfo it holds one reference on from construction until Dispose. A handle without info
 * is "missing": it counts as ready and loaded and has size 0. The language chosen at construction
 * selects the manifest slot used for size and loaded queries. Dispose unregisters the handle,
 * destroys a GameObject it owns or unloads its scene, and releases the info reference only while
 * the ResourceManager that created it is still the current instance. Debug flags record creation
 * stack traces and the set of live handles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using XLua;

namespace AlteZo
{
	[LuaCallCSharp(XLua.GenFlag.No)]
	public class ResHandle
	{
        private bool disposed;

        /// <summary>
        /// 记录了资源的名字
        /// 
        /// </summary>
		private string name;
		/// <summary>
		/// 记录了资源的类型
		/// LoadType
		/// </summary>
		public LoadType loadType;
		/// <summary>
		/// 资源本身
		/// </summary>
		public object obj;
		/// <summary>
		/// 可以记录 加载资源时用到的参数
		/// </summary>
		public object args;
		/// <summary>
		/// 记录了是否加载成功
		/// </summary>
		private bool ready;
		/// <summary>
		/// 用于记录 Info 信息
		/// </summary>
		private IRefInfo info;
		/// <summary>
		/// The manager that handed this handle out; once it is destroyed, Dispose leaves the managers alone
		/// </summary>
		private readonly ResourceManager manager = ResourceManager.Instance;

		/// <summary>
		/// Selects the manifest slot; missing handles take the current language, remote ones leave
		/// it null.
		/// </summary>
		public string language;

		/// <summary>
		/// Maps resource name to handle hash code to creation stack trace; filled only when
		/// LogReshandleTrace is on.
		/// </summary>
		public static Dictionary<string, Dictionary<int, string>> traces;

	

		/// <summary>
		/// Live handles, tracked only when EnableHandleCheck is on.
		/// </summary>
		public static Dictionary<ResHandle, bool> allHandles;

		private int flag;

		private static void LogTrace(string name, ResHandle resHandle)
		{
			if (AppConst.LogReshandleTrace)
			{
				if (traces == null)
					traces = DictionaryPool<string, Dictionary<int, string>>.Pop();
				Dictionary<int, string> trace;
				if (!traces.TryGetValue(name, out trace))
				{
					trace = DictionaryPool<int, string>.Pop();
					traces.Add(name, trace);
				}
				trace.Add(resHandle.GetHashCode(), new System.Diagnostics.StackTrace().ToString());
			}
		}

		public ResHandle(string name, LoadType type, IRefInfo info, object args = null)
		{
			LogTrace(name, this);
			this.name = name;
			this.loadType = type;
			this.args = args;
			this.info = info;
			// Each handle owns exactly one reference on its info, released in Dispose.
			if (info != null)
				info.AddRef();
			disposed = false;
			ready = false;

			if (IsMiss())
				language = ResourceManager.Instance.GetCurrentLanguage();
			else if (!Utility.IsRemote(name))
				language = ResourceManager.Instance.GetLanguageByPath(GetPath());
			if (AppConst.EnableHandleCheck)
			{
				if (allHandles == null)
					allHandles = DictionaryPool<ResHandle, bool>.Pop();
				allHandles.Add(this, true);
			}
		}

		public string GetPath()
		{
			// The info's path takes precedence over the stored name.
			if (info != null)
				return info.GetPath();
			return name;
		}

		public string GetTrace()
		{
			Logger.Assert(AppConst.LogReshandleTrace, "Should Enable LogReshandleTrace First");
			var trace = traces[name];
			if (trace == null)
				return null;
			return trace[GetHashCode()];
		}

		public long GetSize()
		{
			if (IsMiss())
				return 0;
			return ResourceManager.Instance.manifest.GetSlotByLang(language).GetSizeByPath(GetPath());
		}

		public void GetDownSize(Dictionary<string, uint> sizes)
		{
			ResourceManager.Instance.manifest.GetSlotByLang(language).GetDownSize(GetPath(), sizes);
		}

		private bool IsMiss()
		{
			return info == null;
		}

		public bool Ready()
		{
			// A handle is ready when `obj` is set, when the `ready` flag was set by Dispose, or
			// when it is missing.
			return obj != null || ready || IsMiss();
		}

		public ResHandle Clone()
		{
			Logger.Assert(!disposed, "can not clone a disposed resHandle");
			// The clone takes its own info reference.
			ResHandle resHandle = new ResHandle(name, loadType, info, args);
			if (!Ready())
			{
				// An unready clone is handed to the manager's AddBack.
				ResourceManager.Instance.AddBack(resHandle, null);
			}
			else if (loadType == LoadType.GameObject && obj != null)
			{
				// A GameObject gets its own instance, because Dispose destroys `obj` for that
				// type; other types share the object.
				resHandle.obj = GameObject.Instantiate(obj as GameObject);
			}
			else
			{
				resHandle.obj = this.obj;
			}
			return resHandle;
		}

		public bool IsSame(string resName)
		{
			if (name != resName)
				return false;
			// Matches the same name in the "common" language or in the active language.
			return language == "common" || language == MultiLanguageManager.Instance.getLanguage();
		}

		public bool IsLoaded()
		{
			if (IsMiss())
				return true;
			return ResourceManager.Instance.manifest.GetSlotByLang(language).IsLoadedByPath(GetPath());
		}

		/// <summary>
		/// 通过添加一个标记符号做区别
		/// </summary>
		public int GetFlag()
		{
			return flag;
		}

		public void SetFlag(int f)
		{
			flag = f;
		}

		public bool Disposed()
		{
			return disposed;
		}

		/// <summary>
		/// 释放ResHandle 并且不能被卸载
		/// </summary>
		public void Dispose()
		{
			if (disposed)
				return;

			if (AppConst.EnableHandleCheck)
			{
				allHandles.Remove(this);
			}
			GC.SuppressFinalize(this);
			if (AppConst.LogReshandleTrace)
			{
				var trace = traces[name];
				int hash = GetHashCode();
				if (trace != null && trace.ContainsKey(hash))
					trace.Remove(hash);
			}
			// If the manager was replaced or destroyed, the handle skips the manager and info
			// bookkeeping.
			bool live = ResourceManager.HasInstance() && ResourceManager.Instance == manager;
			if (live)
				ResourceManager.Instance.DelResHandle(this);
			disposed = true;
			if (obj != null)
			{
				if (loadType == LoadType.Unity)
				{
					// For scene handles, `obj` holds the scene name.
					UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(obj as string);
				}
				else if (loadType == LoadType.GameObject)
				{
					GameObject.Destroy(obj as GameObject);
				}
				obj = null;
				// The flag keeps Ready true after `obj` is released.
				ready = true;
			}

			if (info != null)
			{
				if (live)
					info.DecRef();
				info = null;
			}
			args = null;
			loadType = LoadType.Unknown;
		}

		/// <summary>
		/// 获取资源的名字
		/// </summary>
		/// <returns></returns>
		public string GetName()
		{
			return name;
		}		
    }
}
