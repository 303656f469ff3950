using System;

namespace IXRIRIO.CoreSCS
{
    //!  ICoreSCSPlatformProvider which provides new IGenericSCM implementations for Windows platforms
    public class CWindowsCoreSCSProvider : ICoreSCSPlatformProvider
    {
        //! abstract factory method which returns IGenericSCM when called with the a supported SCM type
        /*! 
				Method takes care of loading and initializing any additionally required projects and libraries.
				\param a_strTypeName the type name of the IGenericSCM implementation which should be returned. If this implementation is supported, a new instance of this type will be returned.
				\returns a new instance of the IGenericSCM implementation
				\throws Exception if the requested module type is not supported on this platform.
		*/
        public GenericSCM2.ISCM createNewSCMInstance(string a_strTypeName)
        {
            // Type names are compared case-sensitively, so "ssp" is not matched here and falls
            // through to type loading.
            if (a_strTypeName == "SSP")
                return createSSPSCM();
            if (a_strTypeName == "HART")
                return createHARTSCM();
            else
            {
                //try to load provided scm type
                System.Type t = System.Type.GetType(a_strTypeName, false);
                // GetType returns null instead of throwing when the type is not found, because
                // throwOnError is false.
                if (t == null)
                    throw new ArgumentException("Could not find/load the communication module type (scmTypeName) :\"" + a_strTypeName + "\"");
                // The loaded type needs a public parameterless constructor and must implement
                // ISCM, or this cast throws.
                return (IXRIRIO.GenericSCM2.ISCM)System.Activator.CreateInstance(t);
            }
        }

        //! creates a new HARTSCM2 implementation and starts the HARTMonitor if applicable on this platform.
        private GenericSCM2.ISCM createHARTSCM()
        {
            // The serial provider is assigned to a static field, so every HART module created
            // afterwards shares it.
            HART.CHART.provider = new HART.CHARTWindowsSerialCommProvider();
            HARTSCM2.CHARTSCM2 hartscm = new HARTSCM2.CHARTSCM2();
            try
            {
                // Any failure while reading the per-user setting is swallowed, so a missing or
                // unreadable registry key never stops the module from being returned.
                Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\IXRIRIO AG\\HARTSCM2");
                if (registryKey != null)
                { 
                    object monitor = registryKey.GetValue("Monitor");
                    // Only a DWORD above zero enables monitoring; a string such as "1", zero or a
                    // negative value leaves it off.
                    if (monitor != null && monitor is Int32 && (Int32)monitor > 0)
                    {
                        // The monitor provider must be set before startHARTMonitor is called on
                        // the new instance.
                        HART.CHART.hartMonitorProvider = new HART.CWindowsHARTMonitorProvider();
                        hartscm.startHARTMonitor();
                    }
                    registryKey.Close();
                }
            }
            catch (Exception)
            { }
            return hartscm;
        }

        //! creates a new SSPSCM2 implementation, loads and initializes the SSPMonitor if applicable on this platform.
        static GenericSCM2.ISCM createSSPSCM()
        {
            // Windows 10 or later (major version 10 and up) also gets the "BLE_SUS:" channel;
            // older systems get only EMULATOR, COM, WINUSB and USB.
            if (Environment.OSVersion.Version.Major < 10)
            {
                SSP.CSSP.provider = new BasicSerialComm.CWindowsBasicSerialCommProvider(new string[] { "EMULATOR", "COM", "WINUSB", "USB" });
            }
            else
            {
                SSP.CSSP.provider = new BasicSerialComm.CWindowsBasicSerialCommProvider(new string[] { "EMULATOR", "COM", "WINUSB", "USB", "BLE_SUS:" });
            }
            SSPSCM2.SspScm2Controller scm = new SSPSCM2.SspScm2Controller(); 
            try 
	        { 
                Microsoft.Win32.RegistryKey key; 
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\IXRIRIO AG\\SSPSCM2"); 
                if (key != null) 
                { 
                    Object o = key.GetValue("Monitor"); 
                    // Same rule as for HART: only a positive DWORD "Monitor" value starts the SSP
                    // monitor.
                    if (o != null && o is Int32 && ((Int32)o) > 0) 
                    { 
                        SSP.CSSP.sspMonitorProvider = new SSP.CWindowsSSPMonitorProvider(); 
                        scm.startSSPMonitor(); 
                    } 
                    key.Close(); 
                } 
            } 
            catch (Exception) 
            { } 
            return scm; 
        } 
    }
}
