using IXRIRIO.CoreDatabaseLogic;
using System;
using System.Collections.Generic;
using System.IO;

namespace IXRIRIO.TrovisView4Logic
{
    public class CHelpEntry
    {
        public CHelpEntry(string a_strName, string a_strPathOrUrl)
        {
            name = a_strName;
            pathOrUrl = a_strPathOrUrl;
            isHttpLink = a_strPathOrUrl.ToLowerInvariant().StartsWith("http://")||a_strPathOrUrl.ToLowerInvariant().StartsWith("https://");
        }

        public string name { get; private set; }

        public string pathOrUrl { get; private set; }

        public bool isHttpLink { get; private set; }
    }

    public class CHelpFileManager
    {
        public CHelpFileManager(CTV4BaseDatabase a_database)
        {
            database = a_database;
        }

        public CTV4BaseDatabase database { get; private set; }

        public IList<CHelpEntry> getHelpEntries()
        {
            var entries = new List<CHelpEntry>();
            var groupsAdded = new HashSet<string>();
            for (int index = 0; index < database.currentMainTable.helpFiles.Length; index++)
            {
                // Only the first resolvable entry of each group is kept. A group is marked only
                // after its file is found, so a later entry in the same group can stand in when an
                // earlier file is missing.
                if (groupsAdded.Contains(database.currentMainTable.helpGroups[index]))
                {
                    continue;
                }
                string strPathOrUrl = getPathOrUrl(database.currentMainTable.helpFiles[index]);
               
                if (!String.IsNullOrEmpty(strPathOrUrl))
                {
                    groupsAdded.Add(database.currentMainTable.helpGroups[index]);
                    entries.Add(new CHelpEntry(database.currentMainTable.helpNames[index], strPathOrUrl));
                }
            }
            return entries;
        }

  
        private string getPathOrUrl(string a_strFilenameOrUrl)
        {
            if ( a_strFilenameOrUrl.ToLowerInvariant().StartsWith("http://") ||
                a_strFilenameOrUrl.ToLowerInvariant().StartsWith("https://"))
            {
                return a_strFilenameOrUrl;
            }
            // Tries the provider's directories in order and returns the first combined path the
            // provider reports as available. An exception for one directory just moves on to the
            // next one. An empty string means nothing was found.
            foreach (string strDirectory in CTV4ApplicationControlManager.provider.getHelpFileDirectories(database))
            {
                try
                {
                    string strPath = Path.Combine(strDirectory, a_strFilenameOrUrl);
                    if (CTV4ApplicationControlManager.provider.isHelpFileAvailable(strPath))
                    {
                        return strPath;
                    }
                }
                catch { }
            }
            return "";
        }

    }
}
