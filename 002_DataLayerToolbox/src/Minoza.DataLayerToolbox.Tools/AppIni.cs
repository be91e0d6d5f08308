/*
 * Reads the App.ini settings file beside the executing assembly and answers integer and boolean
 * lookups from it. GetInt and GetBool both go through GetString, whose first call runs Read
 * through the lazy field; the parsed sections are then kept, so later edits to the file are not
 * seen. A missing file, section or key gives the caller's default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Minoza.DataLayerToolbox.Tools
{
    /// <summary>
    /// The application's settings file, App.ini beside the assembly: [Section] headers, Key=Value lines, ';' comments.
    /// It is read once, on first use.
    /// </summary>
    public static class AppIni
    {
        /// <summary>Name of the settings file.</summary>
        public const string FileName = "App.ini";

        /// <summary>
        /// Lazy's default thread-safety mode runs Read only once, even when the first lookups come
        /// from several threads at the same time.
        /// </summary>
        private static readonly Lazy<Dictionary<string, Dictionary<string, string>>> Sections =
            new Lazy<Dictionary<string, Dictionary<string, string>>>(Read);

        /// <summary>The integer <paramref name="key"/> of <paramref name="section"/>; <paramref name="defaultValue"/> when absent or not a number.</summary>
        public static int GetInt(string section, string key, int defaultValue = 0)
        {
            var text = GetString(section, key);
            // A missing key gives null, which fails to parse and so gives the default; "-12" gives
            // -12, while "12.5" gives the default.
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        /// <summary>The boolean <paramref name="key"/> of <paramref name="section"/> (true/false, 1/0, yes/no); <paramref name="defaultValue"/> when absent.</summary>
        public static bool GetBool(string section, string key, bool defaultValue = false)
        {
            // Text is trimmed and lowercased first, so " YES " counts as true; other text, such as
            // "on", gives the default.
            switch (GetString(section, key)?.Trim().ToLowerInvariant())
            {
                case "true":
                case "1":
                case "yes":
                    return true;
                case "false":
                case "0":
                case "no":
                    return false;
                default:
                    return defaultValue;
            }
        }

        private static string GetString(string section, string key)
        {
            // Both dictionaries ignore case, so "[general]" and "General" name the same section.
            return Sections.Value.TryGetValue(section, out var keys) && keys.TryGetValue(key, out var value) ? value : null;
        }

        private static Dictionary<string, Dictionary<string, string>> Read()
        {
            var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), FileName);
            if (!File.Exists(path))
            {
                return sections;
            }
            Dictionary<string, string> current = null;
            foreach (var rawLine in File.ReadAllLines(path))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    var name = line.Substring(1, line.Length - 2).Trim();
                    // A repeated header reopens the same section, so their keys merge and a later
                    // value overwrites an earlier one.
                    if (!sections.TryGetValue(name, out current))
                    {
                        current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        sections.Add(name, current);
                    }
                    continue;
                }
                var equal = line.IndexOf('=');
                // Lines before any header, and lines with no '=' or an empty key, are dropped; the
                // line is split at the first '=', so "A=b=c" gives key A the value "b=c".
                if (current != null && equal > 0)
                {
                    current[line.Substring(0, equal).Trim()] = line.Substring(equal + 1).Trim();
                }
            }
            return sections;
        }
    }
}
