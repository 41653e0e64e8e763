// Stand-in for the FSLib library's text helpers (System.FSLib.CommandLine,
// System.FishLib.StringNaturalComparerWin32), not served by any package registry.
using System.Collections.Generic;
using System.Text;

namespace System.FSLib
{
    public static class CommandLine
    {
        /// <summary>
        /// Splits a line on spaces; a double-quoted part stays whole, and the escapes \\ \" \r \n
        /// come back as the characters they stand for.
        /// </summary>
        public static string[] ParseCommandLine(string line)
        {
            var result = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, hasToken = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '\\' && i + 1 < line.Length && "\\\"rn".IndexOf(line[i + 1]) >= 0)
                {
                    char next = line[++i];
                    current.Append(next == 'r' ? '\r' : next == 'n' ? '\n' : next);
                    hasToken = true;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                    hasToken = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (hasToken)
                        result.Add(current.ToString());
                    current.Clear();
                    hasToken = false;
                }
                else
                {
                    current.Append(c);
                    hasToken = true;
                }
            }
            if (hasToken)
                result.Add(current.ToString());
            return result.ToArray();
        }
    }
}

namespace System.FishLib
{
    /// <summary>Compares strings as the Windows shell sorts names: runs of digits by their value, the rest ignoring case.</summary>
    public class StringNaturalComparerWin32 : IComparer<string>
    {
        public static readonly StringNaturalComparerWin32 Current = new StringNaturalComparerWin32();

        public int Compare(string x, string y)
        {
            if (x == null || y == null)
                return x == null ? (y == null ? 0 : -1) : 1;
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i, sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    string a = x.Substring(si, i - si).TrimStart('0'), b = y.Substring(sj, j - sj).TrimStart('0');
                    int cmp = a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b);
                    if (cmp != 0)
                        return cmp;
                }
                else
                {
                    int cmp = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                    if (cmp != 0)
                        return cmp;
                    i++;
                    j++;
                }
            }
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
