/*
 * Implements IAssetLoader for RemoteInfo entries. LoadInfo queues each name in `ress` and maps it
 * in `remoteinfos`. LoadSynNum and LoadAsynNum walk the queue and start only names whose file the
 * remote manifest reports as downloaded; the other names stay queued. A load reads the cached file
 * from AppConst.remotePath under its manifest file name and builds a Sprite or an AudioClip. It
 * stores the result in the info's `asset` and reports it to the manager through onLoadAsset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Core;
using UnityEngine;
using UnityEngine.Networking;
namespace AlteZo
{
	/// <summary>
	/// 下载Bundle的逻辑
	/// </summary>
	class RemoteLoader : IAssetLoader
	{
		// 表征需要加载的路径
		private List<string> ress;
		/// <summary>
		/// Maps a queued name to its info; an entry is removed when its load completes or through
		/// DelInfo.
		/// </summary>
		private Dictionary<string, RemoteInfo> remoteinfos;
		/// <summary>
		/// Runs asynchronous loads; it is disposed together with the loader.
		/// </summary>
		private CoroutineGroup group;

		public RemoteLoader()
		{
			ress = ListPool<string>.Pop(16);
			remoteinfos = DictionaryPool<string, RemoteInfo>.Pop(4);
			group = new CoroutineGroup();
		}

		public void LoadInfo(IRefInfo remoteInfo)
		{
			// Infos that are not RemoteInfo are ignored.
			if (remoteInfo is RemoteInfo)
			{
				var name = remoteInfo.GetPath();
				ress.Add(name);
				remoteinfos.Add(name, remoteInfo as RemoteInfo);
			}
		}

		public void AdaptInfo(IRefInfo info)
		{
		}

		/// <summary>
		/// 加载同步资源
		/// </summary>
		public void LoadSyn(string name)
		{
			var remoteInfo = remoteinfos[name];
			// AddRef and DecRef bracket the load, so the info holds an extra reference while it is
			// being worked on.
			remoteInfo.AddRef();

			//检查Bundle类型
			LoadType loadType = remoteInfo.GetLoaderType();
			UnityEngine.Object asset = null;
			// The file name comes from RemoteMeta.GetFileName: the MD5 hex of the url plus the
			// url's extension.
			string uri = AppConst.remotePath + "/" + ResourceManager.Instance.remotemanifest.GetFileName(name);
			switch (loadType)
			{
				case LoadType.Sprite:
					FileStream fs = new FileStream(uri, FileMode.Open, FileAccess.Read);
					fs.Seek(0, SeekOrigin.Begin);
					byte[] value = new byte[fs.Length];
					fs.Read(value, 0, (int)fs.Length);
					fs.Close();
					fs.Dispose();
					fs = null;
					int width = 1024;
					int height = 1024;
					// LoadImage replaces the 1024x1024 placeholder size with the decoded image's
					// size, so the Rect uses the real dimensions; Vector2.zero puts the pivot at
					// the bottom-left.
					Texture2D texture = new Texture2D(width, height); //创建一个空的1024*1024大小的Texture
					texture.LoadImage(value);//将byte图片资源转成Textrue 资源                   
					asset = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero); //生成一个精灵并返回
					break;
				case LoadType.SpriteAtlas:
					break;
				case LoadType.Audio:
					var request = UnityWebRequestMultimedia.GetAudioClip(uri, GetAudioType(uri));
					var op = request.SendWebRequest();
					// Busy-waits on the calling thread until the request completes, which keeps
					// this path synchronous.
					while (!op.isDone) { }
					asset = DownloadHandlerAudioClip.GetContent(request);
					request.Dispose();
					break;
				case LoadType.Atlas:
					break;
				case LoadType.Font:
					break;
				case LoadType.Asset:
					break;
				default:
					asset = null;
					break;
			}
			// The map entry is removed before the asset is set; types with an empty branch end
			// with a null asset.
			remoteinfos.Remove(name);
			remoteInfo.asset = asset;
			remoteInfo.DecRef();
			// The second argument tells the manager whether the load ran asynchronously; here it
			// is false.
			ResourceManager.Instance.onLoadAsset(remoteInfo, false);
		}

		private AudioType GetAudioType(string path)
		{
			// Audio format is chosen by file extension; anything else is UNKNOWN.
			if (path.EndsWith(".ogg"))
				return AudioType.OGGVORBIS;
			else if (path.EndsWith(".mp3"))
				return AudioType.MPEG;
			else if (path.EndsWith(".wav"))
				return AudioType.WAV;
			return AudioType.UNKNOWN;
		}

		public IEnumerator LoadAsyn(string name)
		{
			RemoteInfo remoteInfo = remoteinfos[name];
			remoteInfo.AddRef();
			LoadType loadType = remoteInfo.GetLoaderType();
			UnityEngine.Object asset = null;
			string uri = AppConst.remotePath + "/" + ResourceManager.Instance.remotemanifest.GetFileName(name);
			switch (loadType)
			{
				case LoadType.Sprite:
					// The file is read by a JobManager job, and the coroutine resumes when that
					// job finishes.
					var file = Job.ReadFile(uri);
					JobManager.Instance.AddJob(file);
					// 等待任务完成
					yield return file;
					int width = 1024;
					int height = 1024;
					Texture2D texture = new Texture2D(width, height); //创建一个空的1024*1024大小的Texture
					// The job result is expected to be the file's bytes.
					texture.LoadImage(file.result as byte[]);    //将byte图片资源转成Textrue 资源                   
					asset = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero); //生成一个精灵并返回
					break;
				case LoadType.SpriteAtlas:
					break;
				case LoadType.Audio:
					var request = UnityWebRequestMultimedia.GetAudioClip(uri, GetAudioType(uri));
					// 等待任务完成
					yield return request.SendWebRequest();
					asset = DownloadHandlerAudioClip.GetContent(request);
					request.Dispose();
					break;
				case LoadType.Atlas:
					break;
				case LoadType.Font:
					break;
				case LoadType.Asset:
					break;
				default:
					asset = null;
					break;
			}
			remoteinfos.Remove(name);
			remoteInfo.asset = asset;
			remoteInfo.DecRef();
			ResourceManager.Instance.onLoadAsset(remoteInfo, true);
		}

		public int LoadSynNum(int num)
		{
			int count = 0;
			int index = 0;
			while (index < ress.Count)
			{
				string name = ress[index];
				var info = remoteinfos[name];
				// Names whose file is not yet downloaded are skipped and stay queued.
				if (info.IsLoaded())
				{
					// After RemoveAt the index is not advanced, because the next name shifts into
					// it.
					ress.RemoveAt(index);
					LoadSyn(name);
					// A synchronous load counts as 3 units, matching GetWeight. The check runs
					// after each load, so the total can pass `num`: with num 5, the first load
					// gives 3 and the second gives 6, so it stops and returns 6.
					count += 3;
					if (count > num)
						break;
				}
				else
					++index;
			}
			return count;
		}

		public int GetWeight()
		{
			return ress.Count * 3;
		}

		public int LoadAsynNum(int num)
		{
			int count = 0;
			int index = 0;
			while (index < ress.Count)
			{
				string name = ress[index];
				var info = remoteinfos[name];
				if (info.IsLoaded())
				{
					ress.RemoveAt(index);
					group.StartCoroutine(LoadAsyn(name), false);
					// Each started coroutine counts 1, so with num 2 three loads start before
					// `count > num`.
					count++;
					if (count > num)
						break;
				}
				else
					++index;
			}
			return count;
		}

		public void Dispose()
		{
			// Disposing the group stops any coroutines still running.
			group.Dispose();
			group = null;
			ListPool<string>.Push(ress);
			ress = null;
			DictionaryPool<string, RemoteInfo>.Push(remoteinfos);
			remoteinfos = null;
		}

		public void DelInfo(IRefInfo info)
		{
			if (info is RemoteInfo)
			{
				var name = info.GetPath();
				// The info is dropped from both the queue and the map, so it is not loaded later.
				ress.Remove(name);
				remoteinfos.Remove(name);
			}
		}
	}
}
