using System;
using System.Text;

namespace AlteZo
{
    /// <summary>
    /// Shared scratch values. sb and sb2 are per thread (workers build file names too); sb2 is for
    /// texts whose parts use sb.
    /// </summary>
    public static class Const
    {
        public static readonly char[] linesep = { '\r', '\n' };
        public static readonly string[] string0 = new string[0];

        [ThreadStatic] private static StringBuilder s_sb;
        [ThreadStatic] private static StringBuilder s_sb2;

        public static StringBuilder sb => s_sb ?? (s_sb = new StringBuilder(256));
        public static StringBuilder sb2 => s_sb2 ?? (s_sb2 = new StringBuilder(4096));
    }
}
