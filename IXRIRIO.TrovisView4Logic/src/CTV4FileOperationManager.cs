/*
 * Loads project files into the application's current database and saves all of it or one directory
 * subtree back to a file, with CTroFile doing the reading and writing. loadFile reads the file and
 * compares its module key and version with the database. It then loads the parameters directly,
 * switches to a matching version first, asks a subscriber whether to load an unknown version, or
 * hands the file to the shell when the module key differs. Loading and saving wrap their work in
 * pushTV4Action/popTV4Action inside try/finally, so the action is popped on early returns and
 * exceptions too. Internal events let other components cancel a load or save and remap parameter
 * IDs between the file and the parameter table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
   public class CTV4FileOperationManager
   {

      /// <summary>
      /// Result of loadFile. CANCEL means a start or finish loading subscriber set cancel.
      /// USER_CANCEL means the check callback returned false or the select-version subscriber set
      /// cancel.
      /// </summary>
      public enum LoadFileResult
      {
         OK,
         CANCEL,
         OK_START_OTHER_INSTANCE,
         WRONG_DEVICE,

         USER_CANCEL,
         NO_FITTING_VERSION,
      }

      /// <summary>
      /// Passed to loadFileSelectVersionEvent when the file's version matches no entry in the
      /// version table; the handler sees the database and the requested version and sets cancel to
      /// stop the load.
      /// </summary>
      public class CLoadFileSelectVersionEventArgs : EventArgs
      {
         public bool cancel
         {
            get;
            set;
         }

         public string versionToLoad
         {
            get;
            internal set;
         }

         public CTV4BaseDatabase database
         {
            get;
            internal set;
         }
      }


      /// <summary>
      /// Receives the file path once the module key has matched; returning false stops loadFile
      /// with USER_CANCEL before any data is touched.
      /// </summary>
      public delegate bool checkLoadDelegate(string a_strPath);

      public event EventHandler<CLoadFileSelectVersionEventArgs> loadFileSelectVersionEvent;
      public event EventHandler oldFileVersionEvent;
      internal event EventHandler<CFileOperationEventArgs> startLoadingFileEvent;
      internal event EventHandler<CFileOperationEventArgs> finishLoadingFileEvent;
      internal event EventHandler<CFileOperationEventArgs> saveFileEvent;
      /// <summary>
      /// Subscribers may overwrite the id in the args; the value left there is what gets written to
      /// the file.
      /// </summary>
      internal event EventHandler<CTroFileIDEventArgs> saveTroFileIDEvent;
      /// <summary>
      /// Subscribers may overwrite the id read from the file; the value left there is what is
      /// looked up in the parameter table.
      /// </summary>
      internal event EventHandler<CTroFileIDEventArgs> loadTroFileIDEvent;

      public CTV4FileOperationManager()
      {
      }

      /// <summary>
      /// Any exception from reading the file or parsing parameter IDs propagates to the caller
      /// after the action has been popped. Files with the current version load as they are. A known
      /// older version first switches the database through setVersion. An unknown version loads
      /// only if a select-version subscriber exists and does not cancel.
      /// </summary>
      public LoadFileResult loadFile(string a_strPath, CTV4ApplicationControlManager a_applicationControlManager, checkLoadDelegate a_checkLoadCallback, bool a_bStartOtherTrovisView = true)
      {
         a_applicationControlManager.database.pushTV4Action(TTV4Action.fileLoadingAction);
         try
         {
            CTroFile troFile = new CTroFile();
            troFile.readFromFile(a_strPath);

            // A different module key skips every version check and goes to the shell-start or
            // WRONG_DEVICE path.
            if (troFile.headerData.database == a_applicationControlManager.database.moduleKey)
            {

               // database match

               if (troFile.headerData.version == a_applicationControlManager.database.versionTable.currentVersionNr.ToString())
               {
                  // current internal version

                  if (a_checkLoadCallback != null)
                  {
                     if (a_checkLoadCallback(a_strPath) == false)
                     {
                        return LoadFileResult.USER_CANCEL;
                     }
                  }

                  if (!loadTroDataToDatabase(troFile, a_applicationControlManager))
                  {
                     return LoadFileResult.CANCEL;
                  }
                  return LoadFileResult.OK;

               }
               else
               {
                  // correct module version?

                  // find matching version
                  int nVersionIndex = -1;
                  // Linear search comparing decimal strings, so a header version "5" matches the
                  // entry whose number is 5, and that index goes to setVersion; a header of "05"
                  // would match nothing.
                  for (int i = 0; i < a_applicationControlManager.database.versionTable.getVersionCount(); i++)
                  {
                     int nVersionNr = a_applicationControlManager.database.versionTable.getVersionNr(i);
                     if (nVersionNr.ToString() == troFile.headerData.version)
                     {
                        nVersionIndex = i;
                        break;
                     }
                  }

                  if (nVersionIndex >= 0)
                  {
                     // we have the correct device, restart with correct version?
                     if (a_checkLoadCallback != null)
                     {
                        if (a_checkLoadCallback(a_strPath) == false)
                        {
                           return LoadFileResult.USER_CANCEL;
                        }
                     }
                     // The version is switched before loading so that the parameter table being
                     // filled belongs to the file's version.
                     a_applicationControlManager.setVersion(nVersionIndex);

                     if (!loadTroDataToDatabase(troFile, a_applicationControlManager))
                     {
                        return LoadFileResult.CANCEL;
                     }
                     return LoadFileResult.OK;
                  }
                  else
                  {
                     if (a_checkLoadCallback != null)
                     {
                        if (a_checkLoadCallback(a_strPath) == false)
                        {
                           return LoadFileResult.USER_CANCEL;
                        }
                     }

                     // version not found, ask user, if he wants to continue?
                     CLoadFileSelectVersionEventArgs args = new CLoadFileSelectVersionEventArgs();
                     args.database = a_applicationControlManager.database;
                     args.versionToLoad = troFile.headerData.version;
                     // Without a subscriber the file is not loaded and NO_FITTING_VERSION is
                     // returned. With a subscriber that does not cancel, the data is loaded into
                     // the current version unchanged.
                     if (loadFileSelectVersionEvent != null)
                     {
                        loadFileSelectVersionEvent(this, args);

                        if (args.cancel)
                        {
                           return LoadFileResult.USER_CANCEL;
                        }
                        if (!loadTroDataToDatabase(troFile, a_applicationControlManager))
                        {
                           return LoadFileResult.CANCEL;
                        }
                        return LoadFileResult.OK;
                     }
                     else
                     {
                        return LoadFileResult.NO_FITTING_VERSION;
                     }
                  }

               }

            }
            else
            {
               // not correct
               if (a_bStartOtherTrovisView)
               {
                  Process process = new Process();
                  ProcessStartInfo startInfo = new ProcessStartInfo();
                  startInfo.FileName = a_strPath;
                  startInfo.UseShellExecute = true; // open the file with its associated application
                  process.StartInfo = startInfo;
                  process.Start();
                  return LoadFileResult.OK_START_OTHER_INSTANCE;
               }
               // Reached only when the caller disabled starting another instance.
               return LoadFileResult.WRONG_DEVICE;
            }
         }
         finally
         {
            a_applicationControlManager.database.popTV4Action();
         }
      }

      /// <summary>
      /// Applies a read file to the database and returns false if a subscriber cancels. A
      /// finish-event cancel comes after all values, SIF data and project data have already been
      /// applied and the modified flag cleared.
      /// </summary>
      private bool loadTroDataToDatabase(CTroFile a_TroFile, CTV4ApplicationControlManager a_applicationControlManager)
      {
         // check old File version
         if (a_TroFile.headerData.fileVersion < 330)
         {
            // 330 is the file version makeTroFile writes; older files only raise this notice and
            // loading continues.
            if (oldFileVersionEvent != null)
            {
               oldFileVersionEvent(this, EventArgs.Empty);
            }
         }

         // Cancelling here returns before the database is changed.
         if (startLoadingFileEvent != null)
         {
            CFileOperationEventArgs eventArgs = new CFileOperationEventArgs(a_TroFile);
            startLoadingFileEvent(a_applicationControlManager, eventArgs);
            if (eventArgs.cancel)
            {
               return false;
            }
         }

         // Defaults are restored first so parameters missing from the file end up at their
         // defaults, not at values left from the previous project.
         a_applicationControlManager.database.currentTreeTable.loadDefaults(true);


         for (int i = 0; i < a_TroFile.parameterData.count; i++)
         {

            CTroParameter troParameter = a_TroFile.parameterData.getAt(i);
            // int.Parse throws for a non-numeric item, which aborts loadFile. IDs not found in the
            // parameter table after remapping are skipped silently.
            CTroFileIDEventArgs eventArgs = new CTroFileIDEventArgs(int.Parse(troParameter.troItem));
            if (loadTroFileIDEvent != null)
            {
               loadTroFileIDEvent(this, eventArgs);
            }
            IBaseParameter parameter;
            if (a_applicationControlManager.database.currentParameterTable.parameters.TryGetValue(eventArgs.id, out parameter))
            {
               ITV4Parameter tv4Parameter = (ITV4Parameter)parameter;

               // Empty or "---" values become "0" only for value and combo parameters. Other
               // parameter types receive the empty or "---" text unchanged.
               if (troParameter.Value.Length == 0 || troParameter.Value == "---")
               {
                  if (parameter is CValueParameter || parameter is CComboParameter)
                  {
                     troParameter.Value = "0";
                  }
               }
               parameter.Value = troParameter.Value;
               tv4Parameter.parameterSource = (TParameterDataSource)troParameter.state;
            }

         }
         // Validation runs once after every value is set, so checks between parameters see the
         // complete loaded set.
         a_applicationControlManager.database.currentMainTable.globalValidate();


         // set units and devices in directories
         HashSet<ISIFDataCoreWrapper> dirSet = new HashSet<ISIFDataCoreWrapper>();
         // Several directories can share one SIF wrapper. The set makes each wrapper update and
         // read from the file only once.
         foreach (CBaseTreeNode node in a_applicationControlManager.database.currentTreeTable.nodeList)
         {
            if (node.treeItemType == TTreeItemTypes.Directory)
            {
               CTV4Directory dir = (CTV4Directory)node.treeItemDirectory;
               if (!dirSet.Contains(dir.sif))
               {
                  dirSet.Add(dir.sif);
                  dir.sif.updateToSIF();
                  dir.sif.readFromFile(a_TroFile);
               }
            }
         }

         a_applicationControlManager.projectData = a_TroFile.projectData;
         // Cleared before the finish event, so the project counts as unmodified even if that
         // subscriber cancels.
         a_applicationControlManager.clearModified();
         if (finishLoadingFileEvent != null)
         {
            CFileOperationEventArgs eventArgs = new CFileOperationEventArgs(a_TroFile);
            finishLoadingFileEvent(a_applicationControlManager, eventArgs);
            if (eventArgs.cancel)
            {
               return false;
            }
         }
         return true;
      }

      /// <summary>
      /// A save cancelled by a saveFileEvent subscriber writes nothing. Only a save from the root
      /// node clears the modified flag, since a subtree export does not store the whole project.
      /// </summary>
      public void saveFileAs(string a_strPath, CTV4ApplicationControlManager a_applicationControlManager, IBaseDirectoryTreeNode a_directoryTreeNode)
      {
         a_applicationControlManager.database.pushTV4Action(TTV4Action.fileLoadingAction);
         try
         {
            CTroFile troFile = makeTroFile(a_applicationControlManager, a_directoryTreeNode);

            if (troFile == null)
            {
               // operation canceld
               return;
            }

            troFile.writeToFile(a_strPath);
            if (a_directoryTreeNode == a_applicationControlManager.database.currentTreeTable.rootNode)
            {
               a_applicationControlManager.clearModified();
            }
         }
         finally
         {
            a_applicationControlManager.database.popTV4Action();
         }
      }

      /// <summary>
      /// Returns null when a saveFileEvent subscriber cancels. For the root node the manager's own
      /// project data object is put in the file and its lastModifiedTime is changed in place. For a
      /// subtree a new object is built with current times and consistentDataSet set to false.
      /// </summary>
      private CTroFile makeTroFile(CTV4ApplicationControlManager a_applicationControlManager, IBaseDirectoryTreeNode a_directoryTreeNode)
      {
         // create project settings
         CTroProjectData troProjectData;

         // copy project data, update lastModifiedTime to current time
         if (a_directoryTreeNode == a_applicationControlManager.database.currentTreeTable.rootNode)
         {
            troProjectData = a_applicationControlManager.projectData;
         }
         else
         {
            troProjectData = new CTroProjectData(a_applicationControlManager.projectData.project, a_applicationControlManager.projectData.where, a_applicationControlManager.projectData.who, a_applicationControlManager.projectData.more, DateTime.Now, DateTime.Now);
            troProjectData.consistentDataSet = false;
         }
         troProjectData.lastModifiedTime = System.DateTime.Now;


         // create header data
         CTroHeaderData troHeaderData = new CTroHeaderData(a_applicationControlManager.database.moduleKey,
                                                           a_applicationControlManager.database.versionTable.currentVersionNr.ToString(),
                                                           330, false, "TROVIS-VIEW " + a_applicationControlManager.getVersionInfo().tv4VersionText);

         // create parameter data
         CTroParameterData troParameterData = new CTroParameterData();
         CTroFile troFile = new CTroFile(troProjectData, troHeaderData, troParameterData);

         HashSet<ISIFDataCoreWrapper> dirSet = new HashSet<ISIFDataCoreWrapper>();
         foreach (CBaseTreeNode node in a_applicationControlManager.database.currentTreeTable.nodeList)
         {
            if (node.treeItemType == TTreeItemTypes.Directory)
            {
               // Directories are taken from the chosen node itself as well as its descendants.
               if (node.isChildOf(a_directoryTreeNode) || node == a_directoryTreeNode)
               {
                  CTV4Directory dir = (CTV4Directory)node.treeItemDirectory;
                  if (!dirSet.Contains(dir.sif))
                  {
                     dirSet.Add(dir.sif);
                     dir.sif.writeToFile(troFile);
                  }
               }
            }
         }

         // add all non separators to parameterData, if they are not an executefunctions
         foreach (IBaseTreeNode treeNode in a_applicationControlManager.database.currentTreeTable.nodeList)
         {
            if (treeNode.treeItemType == TTreeItemTypes.Parameter)
            {
               // By De Morgan a parameter node is left out only when it is executable, locked and
               // not readable all at once; any one of those failing keeps it.
               if (treeNode.treeItemParameter.executeFlag == false || treeNode.isItemLocked == false || treeNode.isItemReadable == true)
               {
                  // Unlike the directory loop, the chosen node itself does not count here, only
                  // nodes for which isChildOf returns true.
                  if (treeNode.isChildOf(a_directoryTreeNode))
                  {
                     foreach (IBaseParameter parameter in treeNode.treeItemParameters)
                     {
                        CTroParameter troParameter = new CTroParameter();

                        int tempState = (int)((ITV4Parameter)parameter).parameterSource;
                        // Only the Default bit is cleared, for example a source of Default plus
                        // other bits is stored with just the other bits.
                        tempState &= ~(int)TParameterDataSource.Default;
                        troParameter.state = tempState; // do not save any auto bit

                        CTroFileIDEventArgs eventArgs = new CTroFileIDEventArgs(parameter.id);
                        if (saveTroFileIDEvent != null)
                        {
                           saveTroFileIDEvent(this, eventArgs);
                        }
                        // Stored as a decimal string, which loadTroDataToDatabase reads back with
                        // int.Parse.
                        troParameter.troItem = eventArgs.id.ToString();
                        troParameter.Value = parameter.Value;

                        troParameterData.add(troParameter);
                     }
                  }
               }
            }
         }

         if (saveFileEvent != null)
         {
            CFileOperationEventArgs eventArgs = new CFileOperationEventArgs(troFile);
            saveFileEvent(a_applicationControlManager, eventArgs);
            if (eventArgs.cancel)
            {
               return null;
            }
         }
         return troFile;
      }
   }
}
