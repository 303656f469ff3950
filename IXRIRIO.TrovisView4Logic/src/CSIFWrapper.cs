/*
 * Forwards application calls to an optional SIF data core that is built from the directory's class
 * and assembly names. Without a core, members quietly fall back to neutral results: NO_ERROR,
 * false, zero or an empty list; getExportInterface throws instead. Most members first push the
 * current application language to the core, then pass it the parameter set the directory supplies
 * for that operation. The core's update and GUI-request callbacks are wired only in create, and
 * Dispose releases the core.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;


namespace IXRIRIO.TrovisView4Logic
{
  // Wrapper class for ISIF4
  public class CSIFWrapper : IDisposable, ISIFDataCoreWrapper
  {
    #region HELPER
    /// <summary>
    /// Handler assigned to the core's WM_UpdateEvent in create; it ignores its arguments and pulls
    /// fresh state through updateFromSIF.
    /// </summary>
    private void updateFromSIFEvent (EventArgs a_Args, object a_sender)
    {
      updateFromSIF ();
    }

    /// <summary>
    /// Empty hook assigned to the core's createGUIRequestedEvent; derived classes override it to
    /// react when the core asks for a GUI.
    /// </summary>
    protected virtual void createGUIReqeustedEvent (EventArgs a_Args, object a_sender)
    {
    }

    private void updateFromSIF ()
    {
      if (m_IfSIFDataCore == null)
        return;

      m_IfSIFDataCore.setLanguage (m_appInfo.language);

      // Update SIF create parameter info.
      m_IfSIFDataCore.updateFromSIF (m_Directory.getSIFUpdateFromSIFParams ( ), m_appInfo);
    }

    #endregion HELPER

    #region BASE METHODS

    private IBaseDirectory m_Directory;

    // Access to specific interfaces of the SIF (IfSIF4 etc.).
    protected IfSIF4DataCore m_IfSIFDataCore;

	    //access to appInfo holding language variables
	    protected IApplicationInfo m_appInfo;
    public CSIFWrapper(IBaseDirectory a_Directory, IApplicationInfo a_AppInfo)
    {

      m_Directory = a_Directory;
      m_appInfo = a_AppInfo;

      // Without a SIF entry the core stays null, so every public member takes its null-core
      // default.
      if (a_Directory.hasSIF)
      {
        string t_className = a_Directory.SIFClassName;
        // Example: "A.Core; A.Extra" becomes "A.Core"; only that first name goes to the provider,
        // while the assembly name is passed unchanged.
        if (t_className.Contains(";")) //if multiple class names can be passed by directory
          t_className = a_Directory.SIFClassName.Split(';')[0].Trim(); //first class must implement SIF interface
        
        m_IfSIFDataCore = CTV4ApplicationControlManager.provider.createSIFDataCore(t_className, a_Directory.SIFAssemblyName);
      }
    }

    public void create()
    {
      if (m_IfSIFDataCore == null)
        return;

      m_IfSIFDataCore.setLanguage(m_appInfo.language);

	    // The callbacks are assigned here rather than in the constructor, so the wrapper receives
	    // update and GUI-request events only once create has run.
	    m_IfSIFDataCore.WM_UpdateEvent = updateFromSIFEvent;
	    m_IfSIFDataCore.createGUIRequestedEvent = createGUIReqeustedEvent;
      m_IfSIFDataCore.create(m_Directory.getSIFCreateParams(), m_appInfo);

    }

    public void updateToSIF()
    {
      if (m_IfSIFDataCore == null)
        return;

      m_IfSIFDataCore.setLanguage(m_appInfo.language);

      m_IfSIFDataCore.updateToSIF(m_Directory.getSIFUpdateToSIFParams(), m_appInfo);
    }

    public TParameterErrorInfo read( progressDelegate a_ProgressDelegate)
    {
      // A missing core reports success, so a directory without SIF reads as error-free.
      if (m_IfSIFDataCore == null)
        return TParameterErrorInfo.NO_ERROR;

      m_IfSIFDataCore.setLanguage(m_appInfo.language);

      return m_IfSIFDataCore.read(m_Directory.getSIFReadParams(), m_appInfo, a_ProgressDelegate);
    }

    public TParameterErrorInfo write(progressDelegate a_ProgressDelegate)
    {
      if (m_IfSIFDataCore == null)
        return TParameterErrorInfo.NO_ERROR;

      m_IfSIFDataCore.setLanguage(m_appInfo.language);

      return m_IfSIFDataCore.write(m_Directory.getSIFWriteParams(), m_appInfo, a_ProgressDelegate);
    }

    public void reinitialize()
    {
      if (m_IfSIFDataCore == null)
        return;

      m_IfSIFDataCore.setLanguage(m_appInfo.language);

      m_IfSIFDataCore.reinitialize();
    }

    public bool checkModified()
    {
      if (m_IfSIFDataCore == null)
        return false;

      m_IfSIFDataCore.setLanguage(m_appInfo.language);

      return m_IfSIFDataCore.checkModified();
    }

    public void clearModified()
    {
      // Unlike most members, this one sets no language first; setOperatingMode, setCommunication,
      // the item counts and the export calls also pass straight through.
      if (m_IfSIFDataCore == null)
        return;

      m_IfSIFDataCore.clearModified();
    }

    public void readFromFile(CTroFile a_TroFile)
    {
      if (m_IfSIFDataCore == null)
        return;

      m_IfSIFDataCore.setLanguage(m_appInfo.language);

      m_IfSIFDataCore.readFromFile(a_TroFile);
    }

    public void writeToFile(CTroFile a_TroFile)
    {
      if (m_IfSIFDataCore == null)
        return;

      m_IfSIFDataCore.setLanguage(m_appInfo.language);

      m_IfSIFDataCore.writeToFile(a_TroFile);
    }

    public void setOperatingMode(bool a_bOnline)
    {
      if (m_IfSIFDataCore == null)
        return;

      m_IfSIFDataCore.setOperatingMode(a_bOnline);
    }

    public void setCommunication(IClientConnection a_Sdc)
    {
      if (m_IfSIFDataCore == null)
        return;

      m_IfSIFDataCore.setCommunication(a_Sdc);
    }

    public int getReadItemCount()
    {
      // With no core there is nothing to transfer, so the count is zero.
      if (m_IfSIFDataCore == null)
        return 0;
      //else
      return m_IfSIFDataCore.getReadItemCount();
    }

    public int getWriteItemCount()
    {
      if (m_IfSIFDataCore == null)
        return 0;
      //else
      return m_IfSIFDataCore.getWriteItemCount();
    }

    public void exportToDataSet(CTurboDataSet a_ds)
    {
      if (m_IfSIFDataCore == null)
        return;

      m_IfSIFDataCore.exportToDataSet(a_ds);
    }

    public IEnumerable<Type> exportInterfaces
    {
      get
      {
        // Returns a new empty array rather than null, so callers can enumerate the result without
        // a null check.
        if (m_IfSIFDataCore == null)
          return new Type[0];

        return m_IfSIFDataCore.exportInterfaces;
      }
    }

    public T getExportInterface<T>()
      where T : class
    {
      // Unlike the other members, a missing core is reported by throwing rather than by a default
      // value.
      if (m_IfSIFDataCore == null)
        throw new NotSupportedException();

      return m_IfSIFDataCore.getExportInterface<T>();
    }

    public virtual void Dispose()
    {
      if (m_IfSIFDataCore != null)
      {
	      ((IDisposable)m_IfSIFDataCore).Dispose();
	      // Clearing the field makes a second Dispose do nothing and sends later calls to the
	      // null-core defaults.
	      m_IfSIFDataCore = null;
      }
    }

    #endregion BASE METHODS
  }
}
