/*
 * Serializable record of three string fields: country, langkey and content.
 */
namespace AlteZo
{
	[System.Serializable]
	public struct LangInfo
	{
		public string country;

		public string langkey;

		public string content;
	}
}
