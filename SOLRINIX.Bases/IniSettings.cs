/*
 * Holds program settings in an INI file next to the executable, along with the current UI
 * language. There is no cache: ReadValue scans the file each time for the first matching key under
 * a section, and WriteValue rewrites the whole file after replacing or inserting a key. Property
 * setters store the value in memory and then write it through to the file at once.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SOLRINIX.Bases
{
    /// <summary>
    /// 程序设置, 保存在程序目录下的 INI 文件中
    /// </summary>
    public static partial class IniSettings
    {
        public enum LngType
        {
            English = 0,
            Chinese,
            ChineseTW
        }

        /// <summary>
        /// The file is resolved against the application base directory, not the current working
        /// directory.
        /// </summary>
        public static string FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini");

        private static LngType appsLanguage = LngType.English;

        public static LngType AppsLanguage
        {
            get { return appsLanguage; }
            // The value is saved by enum name, for example "Language=Chinese" under [Language].
            set { appsLanguage = value; WriteValue("Language", "Language", value.ToString()); }
        }

        /// <summary>
        /// 读取语言设置
        /// </summary>
        public static void LoadLanguage()
        {
            LngType lng;
            // Parsing is case-insensitive and also accepts numbers. "1" gives Chinese, and a
            // number outside the enum such as "7" parses anyway and later falls to English in the
            // switch. A missing file, missing key or unknown text gives English.
            appsLanguage = Enum.TryParse(ReadValue("Language", "Language", ""), true, out lng) ? lng : LngType.English;
        }

        /// <summary>
        /// 按当前语言返回语言包, 默认英文
        /// </summary>
        public static string[] LoadLanguage(string key, string[] EN, string[] ZH_CN, string[] ZH_TW)
        {
            // Any value that is neither Chinese nor ChineseTW, including undefined numbers,
            // selects the English pack.
            switch (AppsLanguage)
            {
                case LngType.Chinese: return ZH_CN;
                case LngType.ChineseTW: return ZH_TW;
                default: return EN;
            }
        }

        public static string ReadValue(string section, string key, string def)
        {
            if (!File.Exists(FileName)) return def;
            string current = "";
            foreach (string raw in File.ReadAllLines(FileName))
            {
                string line = raw.Trim();
                // Lines are trimmed before matching. A key must be written as "key=" with no space
                // before "=", and the value is returned as it stands, so "Language=Chinese"
                // returns "Chinese" and "Language=" returns an empty string.
                if (line.StartsWith("[") && line.EndsWith("]")) current = line.Substring(1, line.Length - 2);
                else if (current == section && line.StartsWith(key + "=")) return line.Substring(key.Length + 1);
            }
            return def;
        }

        public static void WriteValue(string section, string key, string value)
        {
            List<string> lines = File.Exists(FileName) ? new List<string>(File.ReadAllLines(FileName)) : new List<string>();
            // Only the first matching section header is used. A repeated section further down is
            // never updated.
            int sectionIndex = lines.FindIndex(l => l.Trim() == "[" + section + "]");
            if (sectionIndex < 0)
            {
                // A missing section is appended at the end of the file together with the key.
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            else
            {
                // The scan stops at the next section header or at the key, so a new key is
                // inserted at the end of its own section.
                int i = sectionIndex + 1;
                while (i < lines.Count && !lines[i].Trim().StartsWith("[") && !lines[i].Trim().StartsWith(key + "=")) i++;
                // An existing line is replaced whole, so any indentation it had is lost.
                if (i < lines.Count && lines[i].Trim().StartsWith(key + "=")) lines[i] = key + "=" + value;
                else lines.Insert(i, key + "=" + value);
            }
            // The whole file is rewritten on each set. File I/O exceptions reach whoever called
            // the property setter.
            File.WriteAllLines(FileName, lines.ToArray());
        }
    }
}
