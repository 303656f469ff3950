/*
 * Event data for a version conversion request. The constructor takes the target version index,
 * whether data was modified, the manager and a tag. A handler sets converted to report success; it
 * starts out false.
 */
using System;

namespace IXRIRIO.TrovisView4Logic
{
    public class CConverVersionEventArgs : EventArgs
    {
        public bool converted { get; set; }

        public int versionIndexTo => m_nVersionIndexTo;

        public CTV4ApplicationControlManager appControlManager { get; private set; }

        public CConverVersionEventArgs(int a_nVersionIndexTo, bool a_bWasDataModified, CTV4ApplicationControlManager a_appControlManager, object a_tag)
        {
            m_nVersionIndexTo = a_nVersionIndexTo;
            wasDataModified = a_bWasDataModified;
            converted = false;
            appControlManager = a_appControlManager;
            tag = a_tag;
        }

        public object tag { get; private set; }

        public bool wasDataModified { get; private set; }

        private int m_nVersionIndexTo;
    }
}
