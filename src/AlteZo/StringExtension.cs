/*
 * Extension form of string.IsNullOrEmpty; it can be called on a null reference.
 */
namespace AlteZo
{
    public static class StringExtension
    {
        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }
    }
}
