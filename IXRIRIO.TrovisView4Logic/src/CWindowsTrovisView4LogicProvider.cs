/*
 * Supplies the WPF desktop host's services. It reads install data and module versions from the
 * local machine registry, loads communication, data-core and GUI classes from assemblies by name,
 * and builds help and local file paths. It also starts a new View4 process for another module.
 * CWPF_SIFWrapper locates the GUI type when its directory names one, and places that GUI in a
 * ContentControl to show, hide and print it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4Interfaces;
using Path = System.IO.Path;

namespace IXRIRIO.TrovisView4Logic
  {
  public class CWindowsTrovisView4LogicProvider : ITrovisView4LogicProvider
    {
    public
      CWindowsTrovisView4LogicProvider()
      {
      try
        {
        // Only a SecurityException is caught, so showStringIDs stays false when registry access is
        // denied; a missing key or value also leaves it false.
        using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IXRIRIO AG"))
          {
          var showStringIDRegKey = key?.GetValue("showStringIDs");

          if (showStringIDRegKey != null && (int)showStringIDRegKey != 0)
            this.showStringIDs = true;
          }
        }
      catch (System.Security.SecurityException)
        {
        }
      }

    public bool
      showStringIDs
      {
      get;
      private set;
      }

    public ISdcBaseGUI
      createCommunicationInterface(String a_strLibrary)
      {
      // Returns an instance of the first type in the loaded assembly that implements the interface
      // named by its full name; the type needs a public parameterless constructor.
      foreach (var type in Assembly.Load(a_strLibrary).GetTypes())
        if (type.GetInterface("IXRIRIO.BaseInterfacesAndTypes.ISdcBaseGUI") != null)
          return (ISdcBaseGUI)Activator.CreateInstance(type);

      throw new Exception("Fatal Error: Unable to load the communication!");
      }


    public int
      onlineTimerPeriod
      {
      get { return 250; }
      }


    public int
      onlineReactivationTime
      {
      get { return 500; }
      }


    private static Version
      splitVersionParts(int a_nVersion)
      {
      // The stored number packs major, minor and build as decimal digits, e.g. 405123 gives
      // 4.5.123 and 40512345 gives 4.5.12345, shown later as v4.05.12345.
      if (a_nVersion >= 1000000)
        {
        return new Version(a_nVersion / 10000000,
                           (a_nVersion % 10000000) / 100000,
                           a_nVersion % 100000);
        }

      return new Version(a_nVersion / 100000,
                         (a_nVersion % 100000) / 1000,
                         a_nVersion % 1000);
      }


    public CTV4VersionInfo
      getVersionInfo(CTV4BaseDatabase a_database)
      {
      // Takes the key up to its first backslash, e.g. "F\M" gives "F"; a key without a backslash
      // makes Substring throw.
      string strModuleKey                 = a_database.moduleFullKey.Substring(0, a_database.moduleFullKey.IndexOf("\\"));
      String strDatabaseVersion           = "(not installed)";
      // Zero versions and "(not installed)" texts stay in place when the registry key is missing.
      Version databaseVersion             = new Version(0, 0, 0, 0);
      Boolean bIsLogicModuleVersionString = false;
      String strSIFVersion                = "(not installed)";
      Version SIFVersion                  = new Version(0, 0, 0, 0);
      Boolean bIsSIFModuleVersionBeta     = false;

      var bIsNightlyBuild = BetaVersionAttribute.isNightlyBuildAppDomain();

      var regPath = String.Format(@"SOFTWARE\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\{0}", strModuleKey);

      // Nightly builds read one fixed key instead of the per-family module key.
      if (bIsNightlyBuild)
        regPath = @"SOFTWARE\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4 Nightly";

      using (var keyDbVersion = Registry.LocalMachine.OpenSubKey(regPath))
        {
        if (keyDbVersion != null)
          {
          databaseVersion    = splitVersionParts((int)keyDbVersion.GetValue("Version", 0));
          strDatabaseVersion = String.Format("v{0}.{1:00}.{2:00000}",
                                             databaseVersion.Major,
                                             databaseVersion.Minor,
                                             databaseVersion.Build);
          }
        }

      if (bIsNightlyBuild)
        {
        // In nightly builds the SIF version is the same as the database version and its own
        // registry key is not read.
        strSIFVersion = strDatabaseVersion;
        }
      else
        {
        // The SIF version comes from the key for the full module key, unlike the family key used
        // above.
        using (var keyDbVersion = Registry.LocalMachine.OpenSubKey(String.Format(@"SOFTWARE\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\{0}",
                                                                                 a_database.moduleFullKey)))
          {
          if (keyDbVersion != null)
            {
            SIFVersion    = splitVersionParts((int)keyDbVersion.GetValue("Version", 0));
            strSIFVersion = String.Format("v{0}.{1:00}.{2:00000}",
                                          SIFVersion.Major,
                                          SIFVersion.Minor,
                                          SIFVersion.Build);
            }
          }
        }


      
      if (BetaVersionAttribute.isAssemblyBeta(Assembly.GetExecutingAssembly()))
        bIsLogicModuleVersionString = true;

      // Only assemblies outside this exclusion list are loaded and checked, and the first beta one
      // marks the SIF version as beta.
      foreach (var ar in a_database.GetType().Assembly.GetReferencedAssemblies())
        if (!(ar.Name == "System"
              || ar.Name == "TrovisCommonTools3"
              || ar.Name == "StandardTrovisCommonTools3"
              || ar.Name == "TrovisView4Logic"
              || ar.Name == "StandardTrovisView4Logic"
              || ar.Name == "StandardCoreObjects"
              || ar.Name == "StandardCoreDatabaseLogic"
              || ar.Name == "TrovisLogic"
              || ar.Name == "StandardTrovisLogic"
              || ar.Name == "mscorlib"))
          if (BetaVersionAttribute.isAssemblyBeta(Assembly.Load(ar)))
            {
            bIsSIFModuleVersionBeta = true;
            break;
            }

      if (bIsNightlyBuild)
        {
        strDatabaseVersion      += " Nightly";
        strSIFVersion           += " Nightly";

        var a = Assembly.GetEntryAssembly();

        // Build counts days from the start of 2000 and Revision counts two-second steps, so
        // Revision 18000 adds 36000 seconds, that is ten hours.
        DateTime dtBuild = new DateTime(2000, 01, 01) + TimeSpan.FromDays(a.GetName().Version.Build);

        dtBuild += TimeSpan.FromSeconds(a.GetName().Version.Revision * 2);

        strDatabaseVersion += " (Build " + dtBuild.ToShortDateString() + ", " + dtBuild.ToShortTimeString() + ")";
        }
      else
        {
        // The BETA marks are added only outside nightly builds, even though both flags are still
        // passed back.
        if (bIsLogicModuleVersionString)
          strDatabaseVersion += " BETA";

        if (bIsSIFModuleVersionBeta)
          strSIFVersion += " BETA";
        }


      // The last argument is true when the database was not loaded from the main path.
      return new CTV4VersionInfo(strDatabaseVersion,
                                 databaseVersion,
                                 bIsLogicModuleVersionString,
                                 strSIFVersion,
                                 SIFVersion,
                                 bIsSIFModuleVersionBeta,
                                 !a_database.loadedFromMainPath);
      }


    public IfSIF4DataCore
      createSIFDataCore(string a_strCoreTypeName,
                        string a_strAssemblyName)
      {
      // Falls back to the same name with a "Standard" prefix, and throws only when neither
      // assembly yields the class.
      var sif = this.tryCreateSIFDataCore(a_strCoreTypeName, a_strAssemblyName);

      if (sif == null)
        {
        sif = this.tryCreateSIFDataCore(a_strCoreTypeName, "Standard" + a_strAssemblyName);
        if (sif == null)
          throw new Exception("Das SIF " + a_strCoreTypeName + " in " + a_strAssemblyName + " konnte nicht gefunden werden.");
        }

      return sif;
      }


    private IfSIF4DataCore
      tryCreateSIFDataCore(String strCoreTypeName,
                           String strAssemblyName)
      {
      Assembly smgAssembly = null;

      try
        {
        // The extension is stripped so "X.dll" loads as "X"; load errors are swallowed and turn
        // into a null result.
        smgAssembly = Assembly.Load(Path.GetFileNameWithoutExtension(strAssemblyName));
        }
      catch
        {
        }

      if (smgAssembly == null)
        return null;

      // Matches by simple class name and takes the first hit, then checks the interface by simple
      // name as well.
      var type = smgAssembly.GetTypes().Where(ty => ty.IsClass && ty.Name == strCoreTypeName).FirstOrDefault();

      if (type != null)
        {
        if (type.GetInterfaces().Any(interf => interf.Name == "IfSIF4DataCore"))
          return (IfSIF4DataCore)Activator.CreateInstance(type);
        }

      return null;
      }


    public IEnumerable<string>
      getHelpFileDirectories(CTV4BaseDatabase a_database)
      {
      var dirs = new List<string>();

      // The module directory always comes first, ahead of any documentation folders.
      dirs.Add(a_database.moduleDirectory);

      try
        {
        var keyDocumentations = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IXRIRIO AG\Documentation");

        if (keyDocumentations != null)
          using (keyDocumentations)
            {
            foreach (var strName in keyDocumentations.GetValueNames())
              if (strName.ToLowerInvariant().StartsWith("docupath"))
                {
                dirs.AddRange(getSubDirs(keyDocumentations.GetValue(strName).ToString()));
                }
            }
        }
      catch { }
      

      return dirs;
      }


    public bool
      isHelpFileAvailable(string a_strPathOrName)
      {
      return File.Exists(a_strPathOrName);
      }
    
    private static IList<String>
      getSubDirs(String strPath)
      {
      if (Directory.Exists(strPath))
        return Directory.GetDirectories(strPath,
                                        "*.*",
                                        SearchOption.AllDirectories).ToList();

      // A missing folder adds nothing.
      return new String[0];
      }


    public void
      newFile(string   a_strModuleKey,
              int      a_nVersionNr,
              string[] a_strAddCommandLineArgs)
      {
      var pro = Process.GetCurrentProcess();

      // Finds the first installed key whose second segment equals the module key and takes its
      // first segment as the family; First throws when no key matches.
      var strFamilyKey = CSettingsManager.installedModulesKeys.First(s => s.Split(new char[] {'\\'})[1] == a_strModuleKey).Split(new char[] { '\\' })[0];

      // Builds a sibling path: for "...\Apps\Cur\View4.exe" the base becomes "...\Apps", then
      // "...\Apps\View4 F\View4.exe" for family F; when that file does not exist the current
      // executable is started.
      var strExe = pro.MainModule.FileName.Replace(".vshost", "");
      var strBase = strExe.Replace(@"\View4.exe", "");
      strBase = strBase.Substring(0, strBase.LastIndexOf('\\'));

      strBase += @"\" + String.Format("View4 {0}", strFamilyKey) + @"\View4.exe";

      if (!File.Exists(strBase))
        strBase = strExe;

      string strArgs = "/db ";

      strArgs += a_strModuleKey;

      // The version suffix ":nr" is added only for positive numbers, so zero or less opens the
      // module's default.
      if (a_nVersionNr > 0)
        strArgs += ":" + a_nVersionNr.ToString();

      foreach (var strArg in a_strAddCommandLineArgs)
        {
        // Applies Windows command-line quoting: backslashes before a quote are doubled and the
        // quote escaped, e.g. a\"b becomes a\\\"b; a null argument becomes an empty one.
        var strEscaped = Regex.Replace(strArg ?? "", @"(\\*)""", @"$1$1\""");
        // Trailing backslashes are doubled so the closing quote added next is not escaped by them.
        strEscaped = Regex.Replace(strEscaped, @"(\\+)$", @"$1$1");
        strArgs += " \"" + strEscaped + "\"";
        }

      Process.Start(strBase,
                    strArgs);
      }

    public void
      setIsFilenameFormatEnabled(CTV4BaseDatabase a_database,
                                 bool             a_bEnabled)
      {
      CWindowsSettingsManagerProvider.setFilenameFormatEnabled(a_database.moduleFullKey, a_bEnabled);
      }

    public bool
      getIsFilenameFormatEnabled(CTV4BaseDatabase a_database)
      {
      return CWindowsSettingsManagerProvider.isFilenameFormatEnabled(a_database.moduleFullKey);
      }


    public String
      getFilenameFormatString(CTV4BaseDatabase a_database)
      {
      // Filename format settings are kept per full module key and per current version number.
      return CWindowsSettingsManagerProvider.getFilenameFormatString(a_database.moduleFullKey,
                                                                     a_database.versionTable.currentVersionNr.ToString());
      }

    public void
      setFilenameFormatString(CTV4BaseDatabase a_database,
                              String           a_strFileNameFormatString)
      {
      CWindowsSettingsManagerProvider.setFilenameFormatString(a_database.moduleFullKey,
                                                              a_database.versionTable.currentVersionNr.ToString(),
                                                              a_strFileNameFormatString);
      }


    public String
      lastUsedModule
      {
      get
        {
        return CWindowsSettingsManagerProvider.lastUsedModule;
        }
      set
        {
        CWindowsSettingsManagerProvider.lastUsedModule = value;
        }
      }

    public String
      localFilesPath
      {
      get
        {
        var strPath = CWindowsSettingsManagerProvider.trovisViewLocalFilesPath;

        // The folder is created on each read when missing, so callers can write to it at once.
        if (!Directory.Exists(strPath))
          Directory.CreateDirectory(strPath);

        return strPath;
        }
      }

    public String
      getLocalFamilyFilesPath(String a_strModuleFullKey)
      {
      var strPath = Path.Combine(CWindowsSettingsManagerProvider.trovisViewLocalFilesPath,
                                 a_strModuleFullKey.Split(new char[] { '\\' })[0]);

      if (!Directory.Exists(strPath))
        Directory.CreateDirectory(strPath);

      return strPath;
      }

    public String
      getLocalModuleFilesPath(String a_strModuleFullKey)
      {
      var strPath = Path.Combine(CWindowsSettingsManagerProvider.trovisViewLocalFilesPath,
                                 a_strModuleFullKey);

      if (!Directory.Exists(strPath))
        Directory.CreateDirectory(strPath);

      return strPath;
      }


    public bool isInGUIMode
      {
      get { return true; }
      }


    public String
      getScs2InfoPath(CTV4BaseDatabase a_database)
      {
      var bIsNightlyBuild = BetaVersionAttribute.isNightlyBuildAppDomain();

      if (bIsNightlyBuild)
        return @"SOFTWARE\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4 Nightly";

      // Same registry path that getVersionInfo reads for the database version, with the family
      // taken from moduleKey.
      return String.Format(@"SOFTWARE\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\{0}",
                           CTV4ApplicationControlManager.getFamily(a_database.moduleKey));
      }


    public CSIFWrapper
      createSIFWrapper(IBaseDirectory a_Directory,
                       IApplicationInfo a_appInfo)
      {
      return new CWPF_SIFWrapper(a_Directory, a_appInfo);
      }
    }


  public class CWPF_SIFWrapper : CGUI_SIFWrapper
    {
    internal
      CWPF_SIFWrapper(IBaseDirectory   a_Directory,
                      IApplicationInfo a_AppInfo)
      : base(a_Directory,
             a_AppInfo)
      {
      if (a_Directory.hasSIF)
        {
        // Only a class name of the form "data;gui" names a GUI type; without a semicolon the
        // constructor adds nothing to the base setup.
        if (a_Directory.SIFClassName.Contains(";"))
          {
          var strGUITypeName = a_Directory.SIFClassName.Split(new char[] { ';' })[1].Trim();
          Assembly ass = null;

          try
            {
            ass = Assembly.Load(Path.GetFileNameWithoutExtension(a_Directory.SIFAssemblyName));
            }
          catch
            {
            }

          // A failed load is reported as FileNotFoundException with the assembly name.
          if (ass == null)
            throw new FileNotFoundException("Die Datei " + a_Directory.SIFAssemblyName + " konnte nicht geladen werden.");

          var type = ass.GetTypes().Where(ty => ty.IsClass && ty.Name == strGUITypeName).FirstOrDefault();
          if (type != null)
            {
            // The type must implement an interface named IfSIF4GUI; a missing type or interface
            // ends in the exception below.
            if (type.GetInterfaces().Any(interf => interf.Name == "IfSIF4GUI"))
              {
              this.m_guiType = type;
              return;
              }
            }
          throw new Exception("Das SIF " + a_Directory.SIFClassName + " in " + a_Directory.SIFAssemblyName + " konnte nicht gefunden werden.");
          }
        }
      }


    public override void
      show(Object a_ParentControl)
      {
      // Returns early when already visible or when no data core exists, and sets the language
      // again before each show, hide and print.
      if (this.m_bVisible)
        return;

      if (this.m_IfSIFDataCore == null)
        return;

      this.m_IfSIFDataCore.setLanguage(this.m_appInfo.language);

      this.sifGUI.show();

      ((ContentControl)a_ParentControl).Content = this.sifGUI.guiObject;
      this.m_bVisible                             = true;
      (this.sifGUI.guiObject as FrameworkElement).Visibility = Visibility.Visible;
      }


    public override void
      hide()
      {
      if (!this.m_bVisible)
        return;

      // The flag is cleared before the data-core check, so a later show works again even when no
      // data core exists.
      this.m_bVisible = false;

      if (this.m_IfSIFDataCore == null)
        return;

      this.m_IfSIFDataCore.setLanguage(this.m_appInfo.language);

      this.sifGUI.hide();

      (this.sifGUI.guiObject as FrameworkElement).Visibility = Visibility.Collapsed;
      }


    public Size
      getMinPrintSize()
      {
      // Without a data core the minimum size is zero.
      if (this.m_IfSIFDataCore == null)
        return new Size(0, 0);

      return (Size)this.sifGUI.getMinPrintSize();
      }


    public void
      print(DrawingContext a_drawingContext,
            Rect           a_Rect)
      {
      if (this.m_IfSIFDataCore == null)
        return;

      // Printing draws the SIF GUI into the given drawing context and rectangle after the language
      // is set.
      this.m_IfSIFDataCore.setLanguage(this.m_appInfo.language);

      this.sifGUI.print(a_drawingContext, a_Rect);
      }
    }
  }
