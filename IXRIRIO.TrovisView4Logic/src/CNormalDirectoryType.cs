/*
 * Describes a directory type that is printable, shown in the normal tree, searchable and part of
 * navigation, but that allows no drag-and-drop move, cut, paste or delete. The static constructor
 * builds one shared instance. The private constructor keeps outside code from creating others. The
 * folder images are the only instance members that can be set.
 */
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.TrovisView4Logic
{
    public class CNormalDirectoryType : IDirectoryType
    {
        static CNormalDirectoryType()
        {
            singelton = new CNormalDirectoryType();
        }

        private CNormalDirectoryType() { }

        /// <summary>
        /// The setter is public, so any caller can replace the instance that the static constructor
        /// built.
        /// </summary>
        public static CNormalDirectoryType singelton { get; set; }


        #region IDirectoryType Members

        public bool isPrintable
        {
            get { return true; }
        }

        public bool isVisibleInNormalTree
        {
            get { return true; }
        }

        public bool isSearchable
        {
            get { return true; }
        }

        public object closedFolderImage { get; set; }

        public object openFolderImage { get; set; }

        public bool isInNavigation
        {
            get { return true; }
        }

        public bool isDragAndDropMoveAllowed
        {
            get { return false; }
        }

        public bool isCutable
        {
            get { return false; }
        }

        public bool isPasteable
        {
            get { return false; }
        }

        public bool isDeleteable
        {
            get { return false; }
        }
        #endregion
    }
}
