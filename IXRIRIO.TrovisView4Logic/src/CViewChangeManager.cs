/*
 * Gathers change notices from parameters, separators, directories and tree nodes into one pending
 * rebuild level, then raises a single matching event when flushed. The level only rises, from
 * nothing to parameters-and-tree-visuals to rebuild-all, until a flush resets it. Flag changes are
 * stored with the parameter's earlier flags and cause rebuild-all only if a visible-important flag
 * still differs at flush time. suspend and resume nest through a counter, and fireEvents does
 * nothing while suspended unless forced.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
   public class CViewChangeManager
   {

      /// <summary>
      /// When true, every parameter-level change escalates straight to RebuildAll instead of the
      /// lighter parameter rebuild.
      /// </summary>
      public bool isDatabaseVersion42OrNewer
      {
         get;
         set;
      }

      // every time we change this, we have to update the processParameterFlags() method
      private const TParameterFlags VISIBLE_IMPORTANT_FLAGS = (TParameterFlags)0x0080427D;



      public event EventHandler parametersRebuildAndTreeVisualsEvent;
      public event EventHandler<CRebuildAllEventArgs> allChangedEvent;
      public event EventHandler rebuildNothingEvent;

      /// <summary>
      /// Pending rebuild level; raised by the signal methods and reset to RebuildNothing by
      /// clearPendingEvents after each flush.
      /// </summary>
      private TRebuildView m_RebuildView;
      private bool m_bRebuildAllByDatabaseChange;

      /// <summary>
      /// Holds, for each parameter, its flags as they were before the first relevant change since
      /// the last flush.
      /// </summary>
      private Dictionary<IBaseParameter, TParameterFlags> m_ParameterFlagsChangedDict = new Dictionary<IBaseParameter, TParameterFlags>();

      /// <summary>
      /// Suspend nesting depth; events fire only when it is back to zero or a flush is forced.
      /// </summary>
      private int m_nSuspendCounter;

      public CViewChangeManager()
      {
      }

      // ----------------------------------

      internal void signalChangedParameterValue(IBaseParameter a_Parameter)
      {
         signalParameterUpdate();
      }

      /// <summary>
      /// Treats the current flags as already containing the change and toggles the changed bits to
      /// rebuild the earlier state. If bit A is set now, the stored earlier flags have A cleared.
      /// Only the first change per parameter per flush is kept, so flipping A twice leaves flags
      /// equal to the stored value and no rebuild follows.
      /// </summary>
      internal void singalChangedParameterFlag(IBaseParameter a_Parameter, TParameterFlags a_changedFlag)
      {
         if ((a_changedFlag & VISIBLE_IMPORTANT_FLAGS) != 0)
         {
            if (!m_ParameterFlagsChangedDict.ContainsKey(a_Parameter))
            {
               TParameterFlags flags = a_Parameter.parameterFlags;
               if ((flags & a_changedFlag) == a_changedFlag)
               {
                  flags &= ~a_changedFlag;
               }
               else
               {
                  flags |= a_changedFlag;
               }
               m_ParameterFlagsChangedDict.Add(a_Parameter, flags);
            }
         }
      }

      internal void signalChangedParameterErrorMessage(IBaseParameter a_Parameter)
      {
         signalParameterUpdate();
      }

      internal void signalChangedParameterSource(IBaseParameter a_Parameter)
      {
         signalParameterUpdate();
      }

      internal void signalChangedParameterIconIndex(IBaseParameter a_Parameter)
      {
         signalParameterUpdate();
      }

      internal void singalChangedSeparatorFlags(IBaseSeparator a_Separator)
      {
         signalParameterUpdate();
      }

      internal void singalChangedDirectoryFlags(IBaseDirectory a_Directory)
      {
         signalRebuildAll();
      }

      internal void singalChangedTreeFlags(IBaseTreeNode a_TreeNode)
      {
         switch (a_TreeNode.treeItemType)
         {
            case TTreeItemTypes.Directory:
            {
               signalRebuildAll();
               break;
            }
            case TTreeItemTypes.Parameter:
            {
               signalParameterUpdate();
               break;
            }
            case TTreeItemTypes.Separator:
            {
               signalParameterUpdate();
               break;
            }
         }
      }

      internal void signalRebuildAll()
      {
         m_RebuildView = TRebuildView.RebuildAll;
      }

      internal void signalChangedDatabase()
      {
         m_RebuildView = TRebuildView.RebuildAll;
         m_bRebuildAllByDatabaseChange = true;
      }

      /// <summary>
      /// Before 4.2 the level is only raised from RebuildNothing, so a pending RebuildAll is never
      /// lowered.
      /// </summary>
      internal void signalParameterUpdate()
      {
         // Databases from version 4.2 on rebuild everything on any parameter change.
         if (isDatabaseVersion42OrNewer)
         {
            m_RebuildView = TRebuildView.RebuildAll;
         }
         else
         {
            if (m_RebuildView == TRebuildView.RebuildNothing)
            {
               m_RebuildView = TRebuildView.RebuildParametersAndTreeVisuals;
            }
         }
      }

      /// <summary>
      /// Flag differences are checked first so they can raise the level before the switch chooses
      /// the event. Pending state is cleared afterwards even when no handler is attached.
      /// </summary>
      internal void fireEvents(bool a_bForce)
      {
         if (!a_bForce && m_nSuspendCounter > 0)
         {
            // suspended
            return;
         }

         processParameterFlags();
         switch (m_RebuildView)
         {

            case TRebuildView.RebuildNothing:
            {
               if (rebuildNothingEvent != null)
               {
                  rebuildNothingEvent(this, EventArgs.Empty);
               }
               break;
            }

            case TRebuildView.RebuildParametersAndTreeVisuals:
            {
               if (parametersRebuildAndTreeVisualsEvent != null)
               {
                  parametersRebuildAndTreeVisualsEvent(this, EventArgs.Empty);
               }
               break;
            }

            case TRebuildView.RebuildAll:
            {
               if (allChangedEvent != null)
               {
                  allChangedEvent(this, new CRebuildAllEventArgs(m_bRebuildAllByDatabaseChange));
               }
               // The database-change marker is reset only here, after a RebuildAll has been
               // raised.
               m_bRebuildAllByDatabaseChange = false;
               break;
            }
         }
         clearPendingEvents();
      }

      private void processParameterFlags()
      {
         foreach (KeyValuePair<IBaseParameter, TParameterFlags> kvp in m_ParameterFlagsChangedDict)
         {
            // every time we change VISIBLE_IMPORTANT_FLAGS, we have to update this method!

            if ((kvp.Key.parameterFlags & VISIBLE_IMPORTANT_FLAGS) != (kvp.Value & VISIBLE_IMPORTANT_FLAGS))
            {
               signalRebuildAll();
            }
         }
      }

      /// <summary>
      /// Drops pending work without raising events. The database-change marker is kept, so a later
      /// RebuildAll still reports it.
      /// </summary>
      public void clearPendingEvents()
      {
         m_RebuildView = TRebuildView.RebuildNothing;
         m_ParameterFlagsChangedDict.Clear();
      }

      internal void suspendEventSystem()
      {
         m_nSuspendCounter++;
      }

      /// <summary>
      /// The counter never goes below zero, and a flush is attempted on every call; with nested
      /// suspends only the outermost resume actually fires.
      /// </summary>
      internal void resumeEventSystem()
      {
         if (m_nSuspendCounter > 0)
         {
            m_nSuspendCounter--;
         }
         fireEvents(false);
      }



   }
}
