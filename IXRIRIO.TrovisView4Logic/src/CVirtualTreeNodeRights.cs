using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Virtual tree nodes have no user level ranges of their own. These give every level the
    /// rights of the given flags, so that loadDefaultFlags leaves a virtual node's flags as they
    /// were created.
    /// </summary>
    internal static class CVirtualTreeNodeRights
    {
        private const string ALL_LEVELS = "0-";
        private const string NO_LEVEL = "";

        public static string read(TTreeItemFlags a_flags)
        {
            return ((a_flags & TTreeItemFlags.Read) == TTreeItemFlags.Read) ? ALL_LEVELS : NO_LEVEL;
        }

        public static string write(TTreeItemFlags a_flags)
        {
            return ((a_flags & TTreeItemFlags.Write) == TTreeItemFlags.Write) ? ALL_LEVELS : NO_LEVEL;
        }

        public static string visible(TTreeItemFlags a_flags)
        {
            return ((a_flags & TTreeItemFlags.Visible) == TTreeItemFlags.Visible) ? ALL_LEVELS : NO_LEVEL;
        }

        /// <summary>
        /// From version 4.2 the range lists the levels that may edit, before it the levels that
        /// are locked (see CBaseTreeNode.loadDefaultFlags).
        /// </summary>
        public static string lockedOrEdit(TTreeItemFlags a_flags, CBaseDatabase a_database)
        {
            bool bLocked = (a_flags & TTreeItemFlags.Locked) == TTreeItemFlags.Locked;
            if (a_database.isVersion42OrNewer)
            {
                return bLocked ? NO_LEVEL : ALL_LEVELS;
            }
            return bLocked ? ALL_LEVELS : NO_LEVEL;
        }

        /// <summary>
        /// The flags of a directory or separator that the user adds: shown, read and written, not
        /// locked.
        /// </summary>
        public const TTreeItemFlags ALL_RIGHTS = TTreeItemFlags.Visible | TTreeItemFlags.Read | TTreeItemFlags.Write;
    }
}
