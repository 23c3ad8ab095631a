/*
 * Keeps a most-recently-used list of up to ten file paths as one string value under a per-user
 * registry key, which the constructor creates with an empty value if it is missing. Paths are
 * joined with '#', and any '#' inside a path is doubled so that splitting can tell separators
 * apart. Adding puts the newest path at the end and drops the oldest from the front, while reading
 * reverses the order so the newest comes first. Each read and write opens the key afresh through
 * one helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.IO;

namespace RecentFiler
    {
    public class RecentFilesMaster
        {
        /// <summary>
        /// When the stored list already holds this many paths, adding a new one drops the entry at
        /// index 0, the oldest.
        /// </summary>
        private const int recentVol = 10;
        private const string subKeyName = "Info_2014";
        private const string recentVarName = "recent";
        private const char separator = '#';
        private const string pattern = @"((?:[a-zA-Z]\:){0,1}(?:[\\/][\w-.]+){1,})"/*Regex for extraction path to file from file header*/;
        private const string splitPattern = @"(?<=(?:^|[^#])(?:##)*)#(?!#)"/*A separating '#'; a '#' within a path is stored doubled*/;
        public RecentFilesMaster()
            {
            // The key and value must exist before any read, because getRecentString calls ToString
            // on the stored value.
            createInfoKey();
            }
        /// <summary>
        /// Все файлы недавнего использования
        /// </summary>
        public string[] getRecentFiles()
            {
            string recentStr = getRecentString();
            List<string> recentList = new List<string>();
            // For example, "a##b#c" splits into "a##b" and "c", which unescape to "a#b" and "c";
            // an empty stored value yields a single empty entry.
            string[] files = Regex.Split(recentStr, splitPattern);
            for (int i = files.Length - 1; i >= 0; i--)
                {
                recentList.Add(files[i].Replace("##", "#"));
                }
            return recentList.ToArray();
            }
        /// <summary>
        /// Добавить файл в список недавнего использованных файлов
        /// </summary>
        public void addToRecentFiles(string path_to_file)
            {
            // Paths to missing files are ignored silently and leave the stored list unchanged.
            if (!File.Exists(path_to_file))
                {
                return;
                }

            List<string> recentList = new List<string>();

            // The finally block is what writes the list back, so the early return below for an
            // empty value still stores the single path.
            try
                {
                string recentStr = getRecentString();

                if (recentStr == "")
                    {
                    recentList.Add(path_to_file);
                    return;
                    }

                recentList = Regex.Split(recentStr, splitPattern).Select(f => f.Replace("##", "#")).ToList();

                // This exact, case-sensitive match moves a re-added path to the end instead of
                // storing it twice.
                if (recentList.Contains(path_to_file))
                    {
                    recentList.Remove(path_to_file);
                    }


                // For example, with ten stored paths and a new one, entries 1 to 9 are kept and
                // the new path is appended, which gives ten again.
                if (recentList.Count == recentVol)
                    {
                    List<string> newRecentList = new List<string>();
                    for (int i = 1; i < recentList.Count; i++)
                        {
                        newRecentList.Add(recentList[i]);
                        }
                    newRecentList.Add(path_to_file);

                    recentList = newRecentList;
                    }
                else
                    {
                    recentList.Add(path_to_file);
                    }


                }
            finally
                {
                // For example, a path "C:\a#b" is stored as "C:\a##b".
                string newRecentStr = String.Join(separator.ToString(), recentList.Select(f => f.Replace("#", "##")));

                setValue(newRecentStr);
                }


            }


        /// <summary>
        /// Returns the first optional drive letter followed by separator-led segments, or an empty
        /// string when nothing matches.
        /// </summary>
        public string getPathToRecentFile(string text)
            {
            var m = Regex.Match(text, pattern);

            return m.ToString();
            }


        
        #region Info

        private string getRecentString()
            {
            using (RegistryKey key = openNeedKey())
                {
                return key.GetValue(recentVarName).ToString();
                }
            }

        private void createInfoKey()
            {
            RegistryKey rk = Registry.CurrentUser;
            RegistryKey softw = rk.OpenSubKey("Software", true);

            RegistryKey infoKey = softw.OpenSubKey(subKeyName, true);

            if (infoKey != null)
                {
                infoKey.Close();
                softw.Close();
                return;
                }

            infoKey = softw.CreateSubKey(subKeyName);
            infoKey.SetValue(recentVarName, string.Empty);
            infoKey.Close();
            softw.Close();
            }

        /// <summary>
        /// Returns the key opened for writing, and the caller must dispose it.
        /// </summary>
        private RegistryKey openNeedKey()
            {
            RegistryKey rk = Registry.CurrentUser;
            RegistryKey softw = rk.OpenSubKey("Software", true);

            RegistryKey key = softw.OpenSubKey(subKeyName, true);
            softw.Close();

            return key;
            }

        private void setValue(string value)
            {
            using (RegistryKey key = openNeedKey())
                {
                key.SetValue(recentVarName, value);
                }
            }

        #endregion

        }


    }
