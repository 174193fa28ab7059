// Stand-in for the engine: saved preferences, kept in a plain text file of key=value lines.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // The file path comes from this variable; without it, playerprefs.txt in the current directory.
        private const string PathVariable = "SHMUP_PLAYERPREFS_PATH";
        private const string DefaultPath = "playerprefs.txt";

        private static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        private static string loadedPath;

        public static int GetInt(string key, int defaultValue)
        {
            LoadIfPathChanged();
            int value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        // Changes memory only; Save writes the file.
        public static void SetInt(string key, int value)
        {
            LoadIfPathChanged();
            values[key] = value;
        }

        public static void Save()
        {
            LoadIfPathChanged();
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> pair in values)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }

            File.WriteAllLines(loadedPath, lines);
        }

        private static string CurrentPath()
        {
            string path = Environment.GetEnvironmentVariable(PathVariable);
            return string.IsNullOrEmpty(path) ? DefaultPath : path;
        }

        // Loads on first use, and again whenever the variable names another file.
        private static void LoadIfPathChanged()
        {
            string path = CurrentPath();
            if (path == loadedPath)
            {
                return;
            }

            values.Clear();
            loadedPath = path;

            if (!File.Exists(path))
            {
                return;
            }

            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.LastIndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }

                int value;
                if (int.TryParse(line.Substring(separator + 1).Trim(), out value))
                {
                    values[line.Substring(0, separator)] = value;
                }
            }
        }
    }
}
