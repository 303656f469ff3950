using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.EmulatorIOCommunicationAddOn
{
	/// <summary>
	/// The directory type of the folders that the add-on creates, one per emulator connection:
	/// shown in the normal tree and searchable, but removed only through the add-on's window.
	/// </summary>
	public class CEmulatorIOCommunicationDirectoryType : IDirectoryType
	{
		static CEmulatorIOCommunicationDirectoryType()
		{
			singelton = new CEmulatorIOCommunicationDirectoryType();
		}

		private CEmulatorIOCommunicationDirectoryType() { }

		public static CEmulatorIOCommunicationDirectoryType singelton { get; private set; }

		#region IDirectoryType Members

		public bool isPrintable { get { return true; } }
		public bool isVisibleInNormalTree { get { return true; } }
		public bool isSearchable { get { return true; } }
		public object closedFolderImage { get; set; }
		public object openFolderImage { get; set; }
		public bool isInNavigation { get { return true; } }
		public bool isDragAndDropMoveAllowed { get { return false; } }
		public bool isCutable { get { return false; } }
		public bool isPasteable { get { return false; } }
		public bool isDeleteable { get { return false; } }

		#endregion
	}
}
