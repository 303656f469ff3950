using System;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;

using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.Common.Languages;

using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2RenrozoLib;
using IXRIRIO.FLoad2SspLib;

using Microsoft.Win32;
    
    

namespace IXRIRIO.FLoad2Logic
{
    /**
    * \addtogroup LogicLayer
    * @{
    */

    /**
     * Controls the bootloader protocol and the device manager which performs the firmware update
     */
    public class CFLoad2ControlManager : System.IDisposable
    {
        // Members
        private bool m_bIsAutomaticModeEnabled = false;
        private bool m_bIsFileCurrentlyLoading = false;
        // Properties
        
        //! Gets the current device manager
        public IBaseDeviceManager currentDeviceManager { get; private set; }

        /**
        * Gets the current protocol
        */
        public CBootloaderProtocol.Variants currentProtocol { get; private set; }
        
        /**
         * Get/Set automatic mode (automatically enter boot mode and update) enabled
         */
        public bool isAutomaticModeEnabled
        { 
            get
            {
                return this.m_bIsAutomaticModeEnabled;
            }
            set
            {
                this.m_bIsAutomaticModeEnabled = value;
                if (this.isAutomaticModeEnabledChanged != null)
                    this.isAutomaticModeEnabledChanged(this, EventArgs.Empty);
            } 
        }
        /**
         * Sets / Gets the initial connection to look first for bootloaders
         */
        public string initialConnection { get; set; } = @"COM1";


        /**
         * Get the loaded firmware files
         */
        public CBaseHexFile[] loadedFirmwareFiles 
        { 
            get
            {
                if (this.currentDeviceManager == null)
                    return null;
                else
                    return this.currentDeviceManager.loadedFirmwareFiles;
            }
        }

        /**
         * Gets/Sets the key name in the current user tree in which the settings are stored to
         */
        public string mainRegistryKeyName { get; set; } 
        
        /**
         * Gets/Sets the message provider object. 
         */
        public IMessageProvider messageProvider { get; set; }
        /*!
         * Gets the status of the last firmware update
         */
        public bool wasLastFirmwareUpdateSuccessful 
        { 
            get
            {
                if (this.currentDeviceManager == null)
                    return false;
                else
                    return this.currentDeviceManager.wasLastFirmwareUpdateSuccessful;
            }
        }
        
        public bool isAutomaticBootloaderPollingEnabled { get; set; } = true;
        public bool isFileLoadEnabled { get; set; } = true;
        // Events
        /**
         * Informs the target controls that the automatic mode setting has changed
         */
        public event EventHandler isAutomaticModeEnabledChanged;
        /*! \brief Informs the target control that the last start of the firmware update has finished.
        *
        *  This event occurs when:
        * \li The logic layer wants to inform the target control about the result
        * of the last firmware update
        */
        public event EventHandler<CFirmwareUpdateFinishedEventArgs> FirmwareUpdateFinished;
        /*!
         * 
         * \brief Informs the target controls that the protocol is going to change.
         * 
         * This event occurs when:
         * \li setProtocol function sets another protocol then the current one.
         * \sa currentProtocol
         */
        public event EventHandler protocolChanging; 
        /*!
         * 
         * \brief Informs the target controls that the protocol has changed.
         * 
         * This event occurs when:
         * \li setProtocol function sets another protocol then the current one
         * \sa currentProtocol
         */
        public event ProtocolChangedEventHandler protocolChanged;



        /// <summary>
        /// Raised on a thread pool thread so the device manager's thread is not blocked by
        /// subscribers; handlers must marshal to the UI thread themselves.
        /// </summary>
        private void currentDeviceManager_firmwareUpdateFinishedEvent(object a_sender, System.EventArgs a_eventArgs)
        {
            System.Threading.ThreadPool.QueueUserWorkItem((a_obj) =>
                    {                        
                        if (this.FirmwareUpdateFinished != null)
                            this.FirmwareUpdateFinished(this, new CFirmwareUpdateFinishedEventArgs(
                               this.wasLastFirmwareUpdateSuccessful ));                        
                    });
        }
        
        #region Dispose pattern
        // public method

        /*!
         * \brief Dispose the object
         */
        public void Dispose()
        {
            try
            {
                this.disposeCurrentDeviceManager();
            }
            catch (Exception exc)
            {
                CTracer.traceException("CFLoad2ControlManager.Dispose", exc);
            }
        }

        #endregion
        /*!
         * \brief Saves the settings of the current protocol and performs the disposing routines
         */
        private void disposeCurrentDeviceManager()
        {
            CTracer.traceMethodBegin("CFLoad2ControlManager.disposeCurrentDeviceManager");
            try
            {
                // Settings are only saved when a registry key name is set; any failure while
                // saving is swallowed so disposing still goes ahead.
                if (string.IsNullOrEmpty(this.mainRegistryKeyName) == false)
                {
                    try
                    {
                        CTracer.traceInfo("CFLoad2ControlManager.disposeCurrentDeviceManager", "Saving device manager settings to registry...");
                        using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(this.mainRegistryKeyName))
                        {
                            // currentDeviceManager is used here before the null check below; if it
                            // is null the call throws inside the try and is swallowed.
                            this.currentDeviceManager.saveSettingsToRegistry(registryKey, this.isFileLoadEnabled);
                        }
                        CTracer.traceInfo("CFLoad2ControlManager.disposeCurrentDeviceManager", "Device manager settings saved.");
                    }
                    catch
                    {
                    }
                }
                
                if (this.currentDeviceManager != null)
                {
                    // Unsubscribed before disposing so a late finish event from the old manager
                    // does not reach this object's subscribers.
                    this.currentDeviceManager.firmwareUpdateFinishedEvent -= new EventHandler(this.currentDeviceManager_firmwareUpdateFinishedEvent);
                    this.currentDeviceManager.Dispose();
                    this.currentDeviceManager = null;
                }
            }
            finally
            {
                CTracer.traceMethodEnd("CFLoad2ControlManager.disposeCurrentDeviceManager");
            }
        }
        /*!
         * \brief Loads the firmware Files, if there are no files in the list use the renrozoFirmware type as default
         * \param[in] a_strFileNames An array of the path and name of the firmware files
         */
        [DebuggerStepThrough]
        public void loadFirmwareFiles(string[] a_strFileNames)
        {
            loadFirmwareFiles(a_strFileNames, CBootloaderProtocol.Variants.Renrozo);
        }
        /*!
        * \brief Loads the firmware Files, if there are no files in the list use the renrozoFirmware type as default and set the default protocol first
        * \param[in] a_strFileNames An array of the path and name of the firmware files
        * \param[in] a_defaultProtocol Protocol of the default protocol if no files are loaded
        */
        public void loadFirmwareFiles(string[] a_strFileNames, CBootloaderProtocol.Variants a_defaultProtocol) 
        {
            CTracer.traceMethodBegin("CFLoad2ControlManager.loadFirmwareFiles", a_strFileNames, a_defaultProtocol);
            // Set before any protocol switch so that setProtocol does not start the device manager
            // service while files are still being loaded; cleared again in the finally block.
            this.m_bIsFileCurrentlyLoading = true;
            try
            {
                CFirmwareFileStorage fileStorage = null;
                
                // The protocol is taken from the first loaded file only; any further files do not
                // affect which protocol is chosen.
                fileStorage = CFirmwareFileStorage.loadFromFirmwareFiles(a_strFileNames);
                if (fileStorage.firmwareFiles.Length > 0)
                {
                    CBootloaderProtocol.Variants protType = CBootloaderProtocol.getProtocolTypeOfFile(fileStorage.firmwareFiles[0]);
                    if (protType != CBootloaderProtocol.Variants.Unknown)
                    {
                        // A new device manager is created only when none exists yet or the file
                        // needs a different protocol, so loading files of the same protocol keeps
                        // the current manager and its state.
                        if(this.currentDeviceManager == null || protType != this.currentProtocol)
                            setProtocol(protType);
                    }
                }
                // Falls back to the default protocol when no file gave a known protocol and no
                // manager exists yet, so a manager is always present before the files are set.
                if (this.currentDeviceManager == null)
                    setProtocol(a_defaultProtocol);
                if (this.currentDeviceManager != null)
                {
                    // The wait below blocks the calling thread until the device manager raises
                    // either the changed or the not-changed event after setFirmwareFiles; if
                    // neither is raised, this call never returns.
                    AutoResetEvent autoResetEvent = new AutoResetEvent(false);                    
                    // These handlers are added on every call and never removed, so each load adds
                    // two more subscriptions to the same device manager.
                    this.currentDeviceManager.communicationChangedEvent += delegate(object sender, EventArgs e)
                    {
                        autoResetEvent.Set();
                    };
                    this.currentDeviceManager.communicationNotChangedEvent += delegate(object sender, EventArgs e)
                    {
                        autoResetEvent.Set();
                    };
                    this.currentDeviceManager.setFirmwareFiles(fileStorage);
                    autoResetEvent.WaitOne();
                }
            }
            catch
            {
                // On failure the manager's files are cleared so it does not keep a partly applied
                // set, and the exception is then rethrown to the caller.
                if(this.currentDeviceManager != null)
                    this.currentDeviceManager.setFirmwareFiles(null);
                throw;
            }
            finally 
            {
                CTracer.traceMethodEnd("CFLoad2ControlManager.loadFirmwareFiles");
                this.m_bIsFileCurrentlyLoading = false;
            }
        }
        /*!
         * \brief Sets the current protocol which the current deviceManager should use. If a new Protocol is activated all protocol devices of the GUI should be updated (current protocol is saved into legacy)
         * \param[in] a_protocol the protocol to be set. CBootloaderProtocol::unknown is ignored
         */
        public void setProtocol(CBootloaderProtocol.Variants a_protocol)
        {
            CTracer.traceMethodBegin("CFLoad2ControlManager.setProtocol", a_protocol);
            // Unknown is ignored, and asking for the protocol already in use with a live manager
            // does nothing.
            if (a_protocol == CBootloaderProtocol.Variants.Unknown)
                return;
            if (this.currentDeviceManager != null && a_protocol == this.currentProtocol)
                return;
            // All SSP variants are served by the same manager, so switching between them keeps the
            // current one.
            if (CBootloaderProtocol.isSSP(this.currentProtocol) && CBootloaderProtocol.isSSP(a_protocol))
                return; //No protocol change necessary all use the same protocol
            try
            {
                if (this.protocolChanging != null)
                    this.protocolChanging(this, EventArgs.Empty);

                // The new protocol is stored before the old manager is disposed, so settings are
                // saved under the old manager but the protocol already reports the new value.
                this.currentProtocol = a_protocol;

                if (this.currentDeviceManager != null)
                    this.disposeCurrentDeviceManager();
                switch (a_protocol)
                {
                    case CBootloaderProtocol.Variants.Renrozo:
                        CRenrozoDeviceManager renrozoDeviceManager = new CRenrozoDeviceManager();
                        renrozoDeviceManager.automaticModeEnabled = this.isAutomaticModeEnabled;
                        renrozoDeviceManager.initialConnection = this.initialConnection;
                        renrozoDeviceManager.messageProvider = this.messageProvider;
                        this.currentDeviceManager = renrozoDeviceManager;
                        break;
                    case CBootloaderProtocol.Variants.SSP_5_1:
                    case CBootloaderProtocol.Variants.SSP_5_2:
                    case CBootloaderProtocol.Variants.Ssp:
                    case CBootloaderProtocol.Variants.Usbssp:
                    case CBootloaderProtocol.Variants.Unsigned:
                        this.currentDeviceManager = new CSspBootloaderManager()
                        {
                            initialConnection = this.initialConnection,
                            isAutomaticModeEnabled = this.isAutomaticModeEnabled,
                            bootloaderScanTimeAfterRebootingInSeconds = 8 // 8 seconds, less than the 12 seconds watchdog time
                        };
                        break;
                    default:
                        // An unsupported protocol throws after the old manager was disposed and
                        // currentProtocol changed, leaving currentDeviceManager null.
                        throw new System.NotSupportedException("Not supported protocol!");
                }
                
                this.currentDeviceManager.firmwareUpdateFinishedEvent += new EventHandler(currentDeviceManager_firmwareUpdateFinishedEvent);
                
                // The registry returns the recent file list; a missing key or read error is
                // ignored and leaves the list null.
                if (string.IsNullOrEmpty(this.mainRegistryKeyName) == false)
                {
                    string[] fileNames = null;
                    try
                    {
                        using (RegistryKey keyProtMan = Registry.CurrentUser.OpenSubKey(this.mainRegistryKeyName))
                        {
                            fileNames = this.currentDeviceManager.loadSettingsFromRegistry(keyProtMan);
                        }
                    }
                    catch 
                    {
                    }
                    
                    if(fileNames != null && fileNames.Length > 0 && this.isFileLoadEnabled == true)
                    {
                        try
                        {
                            CFirmwareFileStorage fileStorage = CFirmwareFileStorage.loadFromFirmwareFiles(fileNames);
                            if (fileStorage.firmwareFiles.Length > 0)
                            {
                                CBootloaderProtocol.Variants protType = CBootloaderProtocol.getProtocolTypeOfFile(fileStorage.firmwareFiles[0]);
                                // Restored files are applied only if they match the new protocol,
                                // have no known protocol, or are both SSP variants, so a recent
                                // file list from another protocol is not loaded into this manager.
                                if (protType == this.currentProtocol || protType == CBootloaderProtocol.Variants.Unknown || 
                                    (CBootloaderProtocol.isSSP(protType) && CBootloaderProtocol.isSSP(this.currentProtocol))
                                    )
                                {
                                    this.currentDeviceManager.setFirmwareFiles(fileStorage);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                // Subscribers get the new manager only after its settings and files are restored.
                if (this.protocolChanged != null)
                    this.protocolChanged(this, new CProtocolChangedEventArgs(this.currentDeviceManager));
                // Polling is not started during loadFirmwareFiles, because that method sets the
                // files itself and waits for the result first.
                if(this.m_bIsFileCurrentlyLoading == false && this.isAutomaticBootloaderPollingEnabled == true)
                    this.currentDeviceManager.startService();
            }
            finally
            {
                CTracer.traceMethodEnd("CFLoad2ControlManager.setProtocol");
            }
        }
    }
    /*!@}*/
}
