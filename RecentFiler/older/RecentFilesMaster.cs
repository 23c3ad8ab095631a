using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace RecentFiler
{
    public class RecentFilesMaster
    {
        /// <summary>
        /// This is the most paths kept in the list.
        /// </summary>
        const int recentVol = 10;
        const string subKeyName = "Info_2014";
        const string recentVarName = "recent";
        const char separator = '#';
        const string splitPattern = @"(?<=(?:^|[^#])(?:##)*)#(?!#)"; // a separating '#'; a '#' within a path is stored doubled

        /// <summary>
        /// Initialize your registry key named "Info_2014" if it doesn't exists
        /// </summary>
        public RecentFilesMaster()
        {
            createInfoKey();
        }

        /// <summary>
        /// Returns strings array where each item is a path_to_file from list
        /// </summary>
        /// <returns>string[]</returns>
        public string[] getRecentFiles()
        {
            string regString = getRecentString();
            // An empty stored value gives a one-item array holding an empty string, not an empty
            // array.
            return Regex.Split(regString, splitPattern).Select(f => f.Replace("##", "#")).ToArray();
        }

        /// <summary>
        /// Add path_to_file to Registry_sub_key
        /// </summary>
        /// <param name="path_to_file">Path added at the end of the list</param>
        public void addToRecentFiles(string path_to_file)
        {
            if (!File.Exists(path_to_file))
                return;

            var regStringList = new List<string>();
            string joinedString;

            try
            {
                joinedString = getRecentString();

                // The value is empty only before the first file is added, so the new path becomes
                // the whole list.
                if (joinedString == "")
                {
                    regStringList.Add(path_to_file);
                    return;
                }

                regStringList = Regex.Split(joinedString, splitPattern).Select(f => f.Replace("##", "#")).ToList();

                // Matching is exact and case-sensitive, so the same path with different casing is
                // added again.
                if (regStringList.Contains(path_to_file))
                    return;

                // Full list: drop index 0, the oldest, and append. For example, ten entries become
                // entries 1 to 9 plus the new path, still ten.
                if (regStringList.Count == recentVol)
                {
                    var newList = new List<string>();
                    for (int i = 1; i < regStringList.Count; i++)
                        newList.Add(regStringList[i]);
                    newList.Add(path_to_file);
                    regStringList = newList;
                }
                else
                {
                    regStringList.Add(path_to_file);
                }
            }
            finally
            {
                // This runs even after the early returns above. For an empty list it saves the
                // single new path, and for a duplicate it rewrites the unchanged list. If reading
                // throws, the list is still empty here, so the stored value is overwritten with an
                // empty string.
                joinedString = String.Join(separator.ToString(), regStringList.Select(f => f.Replace("#", "##")));
                setValue(joinedString);
            }
        }

        /// <summary>
        /// returns single string with files pathes seporated by Separator = '#' (a '#' within a path doubled)
        /// </summary>
        /// <returns>string</returns>
        private string getRecentString()
        {
            using (RegistryKey infoKey = openNeedKey())
                return infoKey.GetValue(recentVarName).ToString();
        }

        /// <summary>
        /// creates the registry key with an empty recent string
        /// if it doesn't exist yet
        /// </summary>
        private void createInfoKey()
        {
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey softwareKey = currentUser.OpenSubKey("Software", true);
            RegistryKey infoKey = softwareKey.OpenSubKey(subKeyName, true);

            if (infoKey != null)
            {
                infoKey.Close();
                softwareKey.Close();
                return;
            }

            infoKey = softwareKey.CreateSubKey(subKeyName);
            // Starting with an empty value means GetValue in getRecentString finds the value after
            // the key is first created.
            infoKey.SetValue(recentVarName, String.Empty);
            infoKey.Close();
            softwareKey.Close();
        }

        private RegistryKey openNeedKey()
        {
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey softwareKey = currentUser.OpenSubKey("Software", true);
            RegistryKey needKey = softwareKey.OpenSubKey(subKeyName, true);
            softwareKey.Close();
            return needKey;
        }

        private void setValue(string value)
        {
            using (RegistryKey infoKey = openNeedKey())
                infoKey.SetValue(recentVarName, value);
        }
    }
}
