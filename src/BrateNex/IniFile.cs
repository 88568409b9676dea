using System;
using System.Collections.Generic;
using System.IO;

namespace BrateNex
{
    /// <summary>
    /// A plain INI file of "[Section]" and "Key=Value" lines, read and written in managed code.
    /// Section and key names are compared without regard to case.
    /// </summary>
    public class IniFile
    {
        private string path;

        public IniFile(string iniPath)
        {
            path = iniPath;
        }

        /// <summary>
        /// Gives the value of key in section, or "" when either is missing.
        /// </summary>
        public string Read(string key, string section)
        {
            List<string> lines = Load();
            int end;
            int index = Find(lines, key, section, out end);
            if (index < 0)
                return "";
            return lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Adds or replaces key in section and saves the file at once.
        /// </summary>
        public void Write(string key, string value, string section)
        {
            List<string> lines = Load();
            int end;
            int index = Find(lines, key, section, out end);
            if (index >= 0)
                lines[index] = key + "=" + value;
            else if (end >= 0)
                lines.Insert(end, key + "=" + value);
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            File.WriteAllLines(path, lines);
        }

        private List<string> Load()
        {
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
        }

        /// <summary>
        /// Gives the index of the key's line, or -1; end is the index after the section's last
        /// non-blank line, or -1 when the section is missing.
        /// </summary>
        private int Find(List<string> lines, string key, string section, out int end)
        {
            string current = null;
            end = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                    current = text.Substring(1, text.Length - 2).Trim();
                if (!string.Equals(current, section, StringComparison.OrdinalIgnoreCase) || text.Length == 0)
                    continue;
                end = i + 1;
                int equals = text.IndexOf('=');
                if (equals > 0 && string.Equals(text.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
