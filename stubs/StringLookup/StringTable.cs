// Stand-in for the shipped build's hidden string table (StringLookup.StringTable).
// Its text is not in these sources and is not recovered: this stand-in returns the entry for an
// index from StringTable.txt beside the assembly ("index=text" lines), and "" where it has none.
using System.IO;

namespace StringLookup
{
    internal static class StringTable
    {
        public static string GetString(int index)
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(StringTable).Assembly.Location), "StringTable.txt");
            if (File.Exists(path))
            {
                string prefix = index + "=";
                foreach (string line in File.ReadAllLines(path))
                {
                    if (line.StartsWith(prefix))
                    {
                        return line.Substring(prefix.Length);
                    }
                }
            }
            return "";
        }

        public static string N5b4i3QKVl(int index)
        {
            return GetString(index);
        }
    }
}
