using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
	/// <summary>
	/// A directory's device module (SIF) as the kernel drives it; it does nothing where the
	/// directory has none.
	/// </summary>
	public interface ISIFDataCoreWrapper
	{
		void create();
		void updateToSIF();
		TParameterErrorInfo read(progressDelegate a_ProgressDelegate);
		TParameterErrorInfo write(progressDelegate a_ProgressDelegate);
		void reinitialize();
		bool checkModified();
		void clearModified();
		void readFromFile(CTroFile a_TroFile);
		void writeToFile(CTroFile a_TroFile);
		void setOperatingMode(bool a_bOnline);
		void setCommunication(IClientConnection a_Sdc);
		int getReadItemCount();
		int getWriteItemCount();
		void exportToDataSet(CTurboDataSet a_ds);
	}
}
