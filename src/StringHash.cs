/// <summary>
/// Hashes a string with 32-bit FNV-1a over its UTF-16 chars; null yields 0.
/// </summary>
internal sealed class StringHash
{
	internal static uint ComputeStringHash(string s)
	{
		uint result = 0U;
		if (s != null)
		{
			result = 2166136261U;
			for (int i = 0; i < s.Length; i++)
			{
				result = ((uint)s[i] ^ result) * 16777619U;
			}
		}
		return result;
	}
}
