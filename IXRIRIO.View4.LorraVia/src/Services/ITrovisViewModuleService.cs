/*
 * Gives access to the host module environment. It covers the current module key and database, a
 * Dispatcher with a helper to run actions on its thread, and local file paths. It also handles
 * user-level changes, module loading with key and version checks, default dataset loading, saving
 * to a directory, tree navigation, and an automated message box provider that can be switched on
 * and off. Two events named for version conversion are also exposed.
 */
using IXRIRIO.CoreObjects;

using System;
using System.Windows.Threading;

namespace IXRIRIO.View4.LorraVia.Services {
  public interface ITrovisViewModuleService {
    #region Properties

    String       CurrentModuleKey          {get;}
    IBaseDatabase Database                  {get;}
    Dispatcher    Dispatcher                {get;}
    Boolean       IsModuleChangeActive      {get;}
    String       LocalFilesPath            {get;}
    String       TrovisFamilyFileExtension {get;}
    #endregion
    #region Events

    event EventHandler      VersionConverted;
    event EventHandler      VersionConverting;
    #endregion
    #region Methods

    void                    ActivateAutomatedMessageBoxProvider();
    void                    ChangeUserLevel(Int32 a_userLevelNumber);
    void                    DeactivateAutomatedMessageBoxProvider();
    void                    ForceUserInterfaceUpdate();
    void                    GoToTreeNode(IBaseTreeNode a_treeNode);
    /// <summary>
    /// The key and the version are checked together.
    /// </summary>
    Boolean                 IsCorrectModuleActive(String a_trovisViewModuleKey,Int32 a_trovisViewModuleVersion);
    Boolean                 IsVersionSupported(Int32 a_version);
    void                    InvokeInDispatcherThread(Action a_invokeAction);
    void                    LoadDefaultDataSet();
    /// <summary>
    /// The command-line arguments string is optional and defaults to null.
    /// </summary>
    void                    LoadModule(String a_trovisViewModuleKey,Int32 a_trovisViewModuleVersion,String a_commandLineArgumentsString = null);
    void                    RestoreUserLevel();

    void                    SaveDataSet(String a_directoryPath);
    #endregion
  }
}
