/*
 * Reference-counted record for one file downloaded into the remote cache, held by ResHandles
 * through IRefInfo. RemoteLoader fills `asset` after loading. Ready becomes true once `asset` is
 * set, or for types the manager cannot load asynchronously as soon as the remote manifest has the
 * file. DecRef reports every decrement to the manager and disposes at exactly zero. Dispose
 * destroys the asset and tells the manager to forget the info.
 */
using System;
using UnityEngine;

namespace AlteZo
{
	/// <summary>
	/// 表征Assetbundle实时下载内容
	/// </summary>
	public class RemoteInfo : IRefInfo
	{
		public int refn;
		public string name;
		private LoadType loadType;
		public UnityEngine.Object asset;
		private RefInfoPriority priority;
		private bool disposed;

		public RemoteInfo(string name, LoadType loadType, RefInfoPriority priority)
		{
			Logger.Log("RemoteInfo [{0}] Create", name);
			// Count of current holders; AddRef and DecRef change it by one.
			refn = 0;
			this.name = name;
			this.loadType = loadType;
			this.priority = priority;
			disposed = false;
		}

		public string GetPath()
		{
			return name;
		}

		public LoadType GetLoaderType()
		{
			return loadType;
		}

		public int GetRefn()
		{
			return refn;
		}

		public void AddRef()
		{
			++refn;
		}

		public bool DecRef()
		{
			--refn;
			// The manager is told about every decrement, before the zero check.
			ResourceManager.Instance.DescRefInfo(this);
			// Only an exact zero disposes the info.
			if (refn == 0)
			{
				Dispose();
				return true;
			}
			return false;
		}

		public object GetObject(string name, LoadType loadType)
		{
			// Object-like types return `asset`, Bytes returns the TextAsset's raw bytes, and
			// GameObject returns null.
			switch (loadType)
			{
				case LoadType.GameObject:
					return null;
				case LoadType.Sprite:
				case LoadType.Font:
				case LoadType.Asset:
				case LoadType.Material:
				case LoadType.Audio:
					return asset;
				case LoadType.Bytes:
					return (asset as TextAsset).bytes;
				case LoadType.Lua:
					return "lua";
				case LoadType.Txt:
					return "txt";
				case LoadType.PB:
					return "pb";
				default:
					return null;
			}
		}

		public bool Ready()
		{
			if (asset != null)
				return true;
			// For types with no async path, having the file on disk is enough.
			if (!ResourceManager.Instance.CanLoadAsync(loadType) && IsLoaded())
				return true;
			return false;
		}

		public bool IsLoaded()
		{
			return ResourceManager.Instance.remotemanifest.IsLoaded(name);
		}

		public bool CanLoadAsync()
		{
			return ResourceManager.Instance.CanLoadAsync(loadType);
		}

		public override string ToString()
		{
			return string.Format("RemoteInfo[{0}]{1}", name, refn);
		}

		public void Dispose()
		{
			Logger.Assert(!disposed, "can not dispose {0} twice", name);
			if (AppConst.LogLoad)
				Logger.Log("RemoteInfo [{0}] Dispose", name);
			disposed = true;
			GC.SuppressFinalize(this);
			if (asset != null)
			{
				// Only async-loadable assets are destroyed; for other types the reference is
				// simply dropped.
				if (CanLoadAsync())
				{
					GameObject.Destroy(asset);
				}
				asset = null;
			}
			// Lets the manager drop its record of this info.
			ResourceManager.Instance.onDelInfo(this);
		}

		public RefInfoPriority GetPriority()
		{
			return priority;
		}

		~RemoteInfo()
		{
			Dispose();
		}
	}
}
