/*
 * Contract for a reference-counted loaded item with AddRef/DecRef, readiness checks, typed object
 * lookup and a priority.
 */
namespace AlteZo
{
	public interface IRefInfo
	{
		string GetPath();
		void AddRef();
		bool DecRef();
		object GetObject(string name, LoadType loadType);
		bool Ready();
		LoadType GetLoaderType();
		bool IsLoaded();
		bool CanLoadAsync();
		int GetRefn();
		RefInfoPriority GetPriority();
	}
}
