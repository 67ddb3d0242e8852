/*
 * Kinds of loadable content, used by IRefInfo.GetObject and GetLoaderType; Unknown is last.
 */
namespace AlteZo
{
	public enum LoadType
	{
		GameObject,
		Unity,
		Sprite,
		SpriteAtlas,
		Atlas,
		Font,
		Asset,
		Material,
		Bytes,
		Audio,
		Txt,
		Lua,
		PB,
		Unknown
	}
}
