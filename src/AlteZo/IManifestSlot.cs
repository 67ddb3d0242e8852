/*
 * Declares a manifest of entries keyed by abName, with lookups from a name or a path to an abName,
 * per-entry crc, offset, FileMeta and dependencies in both directions, size totals, and changes
 * through merge, repair, delete, download and adapt. It also writes itself out as CSV or into a
 * StringBuilder.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlteZo
{
	public interface IManifestSlot
	{
		void CheckLocal();
		bool Contains(string name);
		bool ContainsAB(string abName);
		bool ContainsPath(string path);
		void Del();
		void DelAB(string abName);
		void DelLongNames(HashSet<string> longNames);
		string GetABName(string name);
		uint GetCrc(string abName);
		ulong GetOffset(string abName);
		string[] GetDepend(string abName);
		List<string> GetDepended(string abName);
		FileMeta GetFileMeta(string abName);
		uint GetFinishedSize();
		string GetLanguage();
		string GetLongName(string abName);
		/// <summary>
		/// Returns nothing; matches for pattern go into the dictionary the caller passes in.
		/// </summary>
		void GetNames(string pattern, Dictionary<string, int> dic);
		string GetABNameByPath(string path);
		string GetPath(string name);
		uint GetTotalSize();
		bool IsLoadedByPath(string path);
		void LoadFinish(string abName);
		/// <summary>
		/// Takes a second slot plus a FileMeta list rather than returning a new slot.
		/// </summary>
		void Merge(IManifestSlot newslot, List<FileMeta> metas);
		void Repair(List<FileMeta> ress);
		void SaveCsv(FileStream f);
		/// <summary>
		/// An overload separate from object.ToString(); it returns void and takes the builder.
		/// </summary>
		void ToString(StringBuilder sb);
		long GetSizeByPath(string path);
		void GetDownSize(string path, Dictionary<string, uint> sizes);
		void DownLoad(List<FileMeta> files);
		void Adapt(List<string> names);
		List<FileMeta> GetFileMetas();
	}
}
