using System.IO;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.UserTreeAddOn {
    /// <summary>
    /// One entry of the tree chooser: a fixed tree of the module (shown by its translated name)
    /// or a recently opened tree file (shown by its file name). Entries are equal when they name
    /// the same file.
    /// </summary>
    public class CFileNameEntry {
        private CWPFLanguageResourceManager m_rm;

        public CFileNameEntry(CWPFLanguageResourceManager a_rm) {
            m_rm = a_rm;
        }

        public string fullFileName { get; set; }
        public int version { get; set; }
        public bool isRecentFileNameEntry { get; set; }

        public override string ToString() {
            string strName = Path.GetFileNameWithoutExtension(fullFileName);
            if(m_rm != null && !isRecentFileNameEntry) {
                return m_rm.getString(strName);
            }
            return strName;
        }

        public override bool Equals(object a_obj) {
            CFileNameEntry other = a_obj as CFileNameEntry;
            return other != null && other.fullFileName == fullFileName;
        }

        public override int GetHashCode() {
            return fullFileName == null ? 0 : fullFileName.GetHashCode();
        }
    }
}
