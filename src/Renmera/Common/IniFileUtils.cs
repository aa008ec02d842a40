using System;
using System.IO;

namespace Renmera.Common
{
    /// <summary>
    /// Reads ini files the way GetPrivateProfileString does: section and key names without regard
    /// to case, the first match wins, the value trimmed and freed of one pair of enclosing quotes.
    /// Lines starting with ';' are comments, and so is the rest of a line from a ';' that follows
    /// whitespace.
    /// </summary>
    public static class IniFileUtils
    {
        public static string GetIniSetting(string iniPath, string section, string key, string defaultValue)
        {
            if (string.IsNullOrEmpty(iniPath) || !File.Exists(iniPath))
                return defaultValue;

            bool inSection = false;
            foreach (string rawLine in File.ReadAllLines(iniPath))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';')
                    continue;
                if (line[0] == '[')
                {
                    int end = line.IndexOf(']');
                    string name = end < 0 ? line.Substring(1) : line.Substring(1, end - 1);
                    inSection = string.Equals(name.Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int eq = line.IndexOf('=');
                if (!inSection || eq < 0 || !string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    continue;

                string value = line.Substring(eq + 1);
                for (int i = 1; i < value.Length; i++)
                {
                    if (value[i] == ';' && char.IsWhiteSpace(value[i - 1]))
                    {
                        value = value.Substring(0, i);
                        break;
                    }
                }
                value = value.Trim();
                if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
                    value = value.Substring(1, value.Length - 2);
                return value;
            }
            return defaultValue;
        }
    }
}
