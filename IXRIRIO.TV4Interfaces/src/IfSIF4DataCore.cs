using System;
using System.Collections.Generic;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TV4Interfaces
{
	/// <summary>
	/// Tells of the progress of a device module's read or write, in per cent.
	/// </summary>
	public delegate void progressDelegate(int a_nProgress, TParameterErrorInfo a_error, string a_strSIFActionName);

	/// <summary>
	/// A device module's call back to the application (an update of its data, a request for its GUI).
	/// </summary>
	public delegate void SIFEventHandler(EventArgs a_args, object a_sender);

	/// <summary>
	/// The data part of a device module (SIF) that a directory of the database names by class and
	/// assembly; the application creates it, feeds it the directory's parameters and lets it read,
	/// write, load and save its own data.
	/// </summary>
	public interface IfSIF4DataCore
	{
		SIFEventHandler WM_UpdateEvent { get; set; }
		SIFEventHandler createGUIRequestedEvent { get; set; }
		IEnumerable<Type> exportInterfaces { get; }

		void setLanguage(string a_strLanguage);
		void create(IList<ITreeItem> a_params, IApplicationInfo a_appInfo);
		void updateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_appInfo);
		void updateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_appInfo);
		TParameterErrorInfo read(IList<ITreeItem> a_params, IApplicationInfo a_appInfo, progressDelegate a_progressDelegate);
		TParameterErrorInfo write(IList<ITreeItem> a_params, IApplicationInfo a_appInfo, progressDelegate a_progressDelegate);
		void reinitialize();
		bool checkModified();
		void clearModified();
		void readFromFile(CTroFile a_troFile);
		void writeToFile(CTroFile a_troFile);
		void setOperatingMode(bool a_bOnline);
		void setCommunication(IClientConnection a_clientConnection);
		int getReadItemCount();
		int getWriteItemCount();
		void exportToDataSet(CTurboDataSet a_dataSet);
		T getExportInterface<T>() where T : class;
	}

	/// <summary>
	/// The view of a device module; it shows the data of its IfSIF4DataCore.
	/// </summary>
	public interface IfSIF4GUI
	{
		IfSIF4DataCore IfSIF4DataCore { get; set; }
		object guiObject { get; }
		void show();
		void hide();
		object getMinPrintSize();
		void print(object a_graphics, object a_rect);
	}
}
