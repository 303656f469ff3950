using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.UserTreeAddOn {
    /// <summary>
    /// Single shared directory type for the folders of the user tree: shown only in the user
    /// tree (not in the normal tree, not searched, as their parameters stand there already),
    /// printable and navigable, and the user may move, cut, paste and delete them.
    /// </summary>
    public class CUserTreeDirectoryType : IDirectoryType {
        static CUserTreeDirectoryType() {
            singelton = new CUserTreeDirectoryType();
        }

        private CUserTreeDirectoryType() { }

        public static CUserTreeDirectoryType singelton { get; private set; }

        #region IDirectoryType Members
        public bool isPrintable { get { return true; } }
        public bool isVisibleInNormalTree { get { return false; } }
        public bool isSearchable { get { return false; } }
        public object closedFolderImage { get; set; }
        public object openFolderImage { get; set; }
        public bool isInNavigation { get { return true; } }
        public bool isDragAndDropMoveAllowed { get { return true; } }
        public bool isCutable { get { return true; } }
        public bool isPasteable { get { return true; } }
        public bool isDeleteable { get { return true; } }
        #endregion
    }
}
