/*
 * Internal loader contract that takes IRefInfo items and exposes weight and sync/async count
 * methods.
 */
namespace AlteZo
{
	internal interface IAssetLoader
	{
		void LoadInfo(IRefInfo info);
		void AdaptInfo(IRefInfo info);
		int LoadSynNum(int num);
		int GetWeight();
		int LoadAsynNum(int num);
		void DelInfo(IRefInfo info);
		void Dispose();
	}
}
