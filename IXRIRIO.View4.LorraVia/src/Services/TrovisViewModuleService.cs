using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Threading;

namespace IXRIRIO.View4.LorraVia.Services {
  /// <summary>
  /// The add-on's access to the host: the loaded module, its data set and user level, and the
  /// application's message boxes, through the database and its remote control.
  /// </summary>
  public class TrovisViewModuleService : ITrovisViewModuleService {
    #region Fields

    private IMessageBoxProvider m_messageBoxProvider;
    private int? m_userLevel;

    #endregion

    public TrovisViewModuleService(IBaseDatabase a_database, bool a_isModuleChangeActive) {
      Database = a_database ?? throw new ArgumentNullException("The database may not be null!");
      IsModuleChangeActive = a_isModuleChangeActive;
      Dispatcher = Dispatcher.CurrentDispatcher;

      if (RemoteControl != null) {
        RemoteControl.versionChangingEvent += (sender, e) => VersionConverting?.Invoke(this, EventArgs.Empty);
        RemoteControl.versionChangedEvent += (sender, e) => VersionConverted?.Invoke(this, EventArgs.Empty);
      }
    }

    #region Properties

    public string CurrentModuleKey => Database.getAdditionalValue("ModuleKey") as string;
    public IBaseDatabase Database { get; }
    public Dispatcher Dispatcher { get; }
    /// <summary>
    /// True while the export goes on in a module that the add-on loaded for it.
    /// </summary>
    public bool IsModuleChangeActive { get; set; }
    public string LocalFilesPath => RemoteControl.localFilesPath;

    /// <summary>
    /// ".tro_" and the family of the loaded module (the part of its full key before the first
    /// backslash), as the application names its files.
    /// </summary>
    public string TrovisFamilyFileExtension {
      get {
        var moduleFullKey = Database.getAdditionalValue("ModuleFullKey") as string;
        var separatorIndex = moduleFullKey?.IndexOf('\\') ?? -1;
        return separatorIndex < 0 ? ".tro" : ".tro_" + moduleFullKey.Substring(0, separatorIndex);
      }
    }

    private IApplicationRemoteControl RemoteControl => (IApplicationRemoteControl)Database.getAdditionalValue("ApplicationRemoteControl");

    #endregion
    #region Events

    public event EventHandler VersionConverted;
    public event EventHandler VersionConverting;

    #endregion
    #region Methods

    /// <summary>
    /// Lets every message box of the application answer itself with its positive button, so that
    /// an automatic export is not held up.
    /// </summary>
    public void ActivateAutomatedMessageBoxProvider() {
      if (m_messageBoxProvider == null) {
        m_messageBoxProvider = (IMessageBoxProvider)Database.getAdditionalValue("MessageBoxProvider");
        Database.setAdditionalValue("MessageBoxProvider", new CAutomatedMessageBoxProvider());
      }
    }

    public void ChangeUserLevel(int a_userLevelNumber) {
      if (m_userLevel == null) {
        m_userLevel = Database.userLevel;
      }

      Database.userLevel = a_userLevelNumber;
    }

    public void DeactivateAutomatedMessageBoxProvider() {
      if (m_messageBoxProvider != null) {
        Database.setAdditionalValue("MessageBoxProvider", m_messageBoxProvider);
        m_messageBoxProvider = null;
      }
    }

    public void ForceUserInterfaceUpdate() => RemoteControl.fireEvents(true);

    public void GoToTreeNode(IBaseTreeNode a_treeNode) {
      if (a_treeNode != null) {
        RemoteControl.ensureVisibilityOfTreeNode(a_treeNode);
        RemoteControl.focusTreeNode(a_treeNode);
      }
    }

    public bool IsCorrectModuleActive(string a_trovisViewModuleKey, int a_trovisViewModuleVersion) =>
      CurrentModuleKey == a_trovisViewModuleKey && Database.versionTable.currentVersionNr == a_trovisViewModuleVersion;

    /// <summary>
    /// Whether the loaded module knows the version.
    /// </summary>
    public bool IsVersionSupported(int a_version) => Database.versionTable.getVersionIndexForVersionNr(a_version) >= 0;

    /// <summary>
    /// Runs the action through the application's invoke object, which hands it to the user
    /// interface thread; an exception of the action is thrown as it is.
    /// </summary>
    public void InvokeInDispatcherThread(Action a_invokeAction) {
      try {
        RemoteControl.invokeObject.invoke(a_invokeAction);
      }
      catch (TargetInvocationException e) when (e.InnerException != null) {
        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
      }
    }

    public void LoadDefaultDataSet() => RemoteControl.loadDefaults();

    /// <summary>
    /// Within the loaded module the version is converted; another module is loaded as a new file,
    /// handing the command line arguments on.
    /// </summary>
    public void LoadModule(string a_trovisViewModuleKey, int a_trovisViewModuleVersion, string a_commandLineArgumentsString = null) {
      if (CurrentModuleKey == a_trovisViewModuleKey) {
        RemoteControl.convertVersion(a_trovisViewModuleVersion, out _, out _, out _);
      }
      else {
        RemoteControl.newFile(a_trovisViewModuleKey, a_trovisViewModuleVersion, a_commandLineArgumentsString == null ? new string[0] : new[] { a_commandLineArgumentsString });
      }
    }

    public void RestoreUserLevel() {
      if (m_userLevel != null) {
        Database.userLevel = m_userLevel.Value;
        m_userLevel = null;
      }
    }

    /// <summary>
    /// Saves the data set into the directory under the name of the current file (the module key
    /// when the data set has none yet) with the family's extension.
    /// </summary>
    public void SaveDataSet(string a_directoryPath) {
      var fileName = Path.GetFileNameWithoutExtension(RemoteControl.fileName);
      if (string.IsNullOrEmpty(fileName)) {
        fileName = CurrentModuleKey;
      }

      RemoteControl.saveFileAs(Path.Combine(a_directoryPath, fileName + TrovisFamilyFileExtension), null);
    }

    #endregion

    /// <summary>
    /// Answers every message box with its positive button without showing it.
    /// </summary>
    private class CAutomatedMessageBoxProvider : IMessageBoxProvider {
      public ProviderMessageBoxResultEx Show(string a_strText) => ProviderMessageBoxResultEx.OK;
      public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption) => ProviderMessageBoxResultEx.OK;
      public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons) =>
        a_buttons == ProviderMessageBoxButtons.YesNo || a_buttons == ProviderMessageBoxButtons.YesNoCancel ? ProviderMessageBoxResultEx.Yes : ProviderMessageBoxResultEx.OK;
      public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon) => Show(a_strText, a_strCaption, a_buttons);
      public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton) => Show(a_strText, a_strCaption, a_buttons);
      public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton) => Show(a_strText, a_strCaption, a_buttons);
      public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton, string a_strNotShowAgainDesc = null, ICollection<KeyValuePair<string, string>> a_translatedDesc = null) => ProviderMessageBoxResultEx.Button1;
      public void Show(Exception a_exception) { }
      public void Show(string a_strError, Exception a_exception) { }
      public void setLanguage(string a_strLanguage) { }
    }
  }
}
