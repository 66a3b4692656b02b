using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace MessageObject.Helpers
{
    /// <summary>
    /// Config.ini beside the executable: plain INI text in UTF-8. Comments and order stay as they
    /// are when a value is written back.
    /// </summary>
    public class Ini
    {
        private readonly string path;

        public Ini()
        {
            this.path = Path.Combine(Application.StartupPath, "Config.ini");
        }

        private List<string> ReadLines()
        {
            return File.Exists(this.path) ? new List<string>(File.ReadAllLines(this.path, Encoding.UTF8)) : new List<string>();
        }

        private static bool IsSection(string line)
        {
            string t = line.Trim();
            return t.StartsWith("[") && t.EndsWith("]");
        }

        /// <summary>
        /// The line index of [section], or -1 when it is absent.
        /// </summary>
        private static int FindSection(List<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                string t = lines[i].Trim();
                if (IsSection(t) && string.Equals(t.Substring(1, t.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The entries of the section that starts at line start, each with its line index.
        /// </summary>
        private static List<KeyValuePair<int, KeyValuePair<string, string>>> Entries(List<string> lines, int start)
        {
            var result = new List<KeyValuePair<int, KeyValuePair<string, string>>>();
            for (int i = start + 1; i < lines.Count && !IsSection(lines[i]); i++)
            {
                string t = lines[i].Trim();
                int eq = t.IndexOf('=');
                if (t.StartsWith(";") || t.StartsWith("#") || eq <= 0)
                {
                    continue;
                }
                result.Add(new KeyValuePair<int, KeyValuePair<string, string>>(i,
                    new KeyValuePair<string, string>(t.Substring(0, eq).Trim(), t.Substring(eq + 1).Trim())));
            }
            return result;
        }

        public object GetValue(string section, string entry)
        {
            List<string> lines = ReadLines();
            int start = FindSection(lines, section);
            if (start < 0)
            {
                return null;
            }
            foreach (var e in Entries(lines, start))
            {
                if (string.Equals(e.Value.Key, entry, StringComparison.OrdinalIgnoreCase))
                {
                    return e.Value.Value;
                }
            }
            return null;
        }

        public string[] GetEntryNames(string section)
        {
            List<string> lines = ReadLines();
            int start = FindSection(lines, section);
            if (start < 0)
            {
                return null;
            }
            return Entries(lines, start).ConvertAll(e => e.Value.Key).ToArray();
        }

        public Dictionary<string, string> GetDicts(string section)
        {
            var result = new Dictionary<string, string>();
            List<string> lines = ReadLines();
            int start = FindSection(lines, section);
            if (start >= 0)
            {
                foreach (var e in Entries(lines, start))
                {
                    result[e.Value.Key] = e.Value.Value;
                }
            }
            return result;
        }

        public void SetValue(string section, string entry, string value)
        {
            List<string> lines = ReadLines();
            string line = entry + "=" + value;
            int start = FindSection(lines, section);
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                lines.Add(line);
            }
            else
            {
                var entries = Entries(lines, start);
                var found = entries.Find(e => string.Equals(e.Value.Key, entry, StringComparison.OrdinalIgnoreCase));
                if (found.Value.Key != null)
                {
                    lines[found.Key] = line;
                }
                else
                {
                    lines.Insert(entries.Count > 0 ? entries[entries.Count - 1].Key + 1 : start + 1, line);
                }
            }
            File.WriteAllLines(this.path, lines, new UTF8Encoding(false));
        }
    }
}
