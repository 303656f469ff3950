/*
 * Post-edit handlers that run after a configuration value changes and then adjust related tree
 * items passed positionally in a_data. Each handler reads fixed indices, so what each slot means
 * depends on the order in which the configuration supplies the list. Most handlers first clear
 * TIF_DISABLED on the items they control and then set it again from the current values, so
 * repeated calls give the same flags. Other handlers reset values to defaults or clamp ranges.
 * PostEditInputMonitoring and PostEditSetPointMonitoring share PostEditMonitoring and differ only
 * in how they decide the interface case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis6495_TV4
{
  /// <summary>
  /// This class provides edit and checks functions available from the configuration.
  /// </summary>
  public class CEdit
  {
    /// <summary>
    /// Item 0 is the signal type, item 1 the wire resistance compensation value and item 2 an item
    /// that is locked only for signals via interface.
    /// </summary>
    public static CSimpleActionResult PostEditInputType(IList<ITreeItem> a_data, IApplicationInfo a_info,
                                                       IList<IDelayedOperation> a_delayedOperation)
    {
      TSignalType t = (TSignalType)a_data[0 + 0].intValue;

      // Re-enable first so that switching away from "via interface" unlocks item 2 again.
      a_data[2 + 0].treeItemFlags &= ~TTreeItemFlags.TIF_DISABLED;

      switch (t)
      {
        case TSignalType.SIGNAL_TYPE_VIA_INTERFACE:
          a_data[2 + 0].treeItemFlags |= TTreeItemFlags.TIF_DISABLED;

          break;

        case TSignalType.SIGNAL_TYPE_4_20_mA:
        case TSignalType.SIGNAL_TYPE_0_20_mA:
        case TSignalType.SIGNAL_TYPE_POTENTIOMETER_100:
        case TSignalType.SIGNAL_TYPE_POTENTIOMETER_200:
        case TSignalType.SIGNAL_TYPE_POTENTIOMETER_500:
        case TSignalType.SIGNAL_TYPE_POTENTIOMETER_1000:
          // Current, potentiometer and voltage types leave the compensation value as the user set
          // it.
          break;

        case TSignalType.SIGNAL_TYPE_PT100:
        case TSignalType.SIGNAL_TYPE_PT1000:
          a_data[0 + 1].Value = "1";//wire resitance compensation
          break;

        case TSignalType.SIGNAL_TYPE_0_10_V:
        case TSignalType.SIGNAL_TYPE_2_10_V:
          break;

        // Any type not listed above forces compensation off.
        default:
          a_data[0 + 1].Value = "0";//wire resitance compensation
          break;
      }//switch (Type)

      return true;
    }//ProcessedAOAOMSignalConfig.cs

    /// <summary>
    /// Slots: 0 input number, 1 operating control type, 3 monitoring mode, 4 monitoring item, 5
    /// interface monitoring item, 6 selected control point, 7 to 12 control-limit items. Everything
    /// is enabled first and then disabled according to the mode. An unknown mode or control point
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    private static bool PostEditMonitoring(bool a_bInterface, IList<ITreeItem> a_data)
    {
      int input = a_data[0].intValue;
      CMain.TOperatingControl i_TypeControl = (CMain.TOperatingControl)a_data[1].intValue;
      TSignalMonitoring m_type_setpoint = (TSignalMonitoring)a_data[3].intValue;
      int monitoring = a_data[6].intValue;
      int index_monitoring = 4;
      int index_monitoring_interface = 5;
      int index_monitoring_controllimit = 7;

      a_data[index_monitoring].treeItemFlags &= ~TTreeItemFlags.TIF_DISABLED;
      a_data[index_monitoring_interface].treeItemFlags &= ~TTreeItemFlags.TIF_DISABLED;
      // i runs from 0 to 5, covering items 7 to 12.
      for (int i = 0; i <= 5; i++)
      {
        a_data[index_monitoring_controllimit + i].treeItemFlags &= ~TTreeItemFlags.TIF_DISABLED;
      }

      switch (m_type_setpoint)
      {
        case TSignalMonitoring.SIGNAL_MONITORING_ON:

          if (a_bInterface)
            a_data[index_monitoring_interface].treeItemFlags |= TTreeItemFlags.TIF_DISABLED;

          // For input 1, or when the control type has more than one loop, the first control-limit
          // item (7) is locked.
          if (input == 1 || CMain.getCountControlLoops(i_TypeControl) > 1)
            a_data[index_monitoring_controllimit].treeItemFlags |= TTreeItemFlags.TIF_DISABLED;
          break;

        case TSignalMonitoring.SIGNAL_MONITORING_DEFAULT:
          // Unlike ON, the default mode also locks the monitoring item itself.
          a_data[index_monitoring].treeItemFlags |= TTreeItemFlags.TIF_DISABLED;

          if (a_bInterface)
            a_data[index_monitoring_interface].treeItemFlags |= TTreeItemFlags.TIF_DISABLED;

          if (input == 1 || CMain.getCountControlLoops(i_TypeControl) > 1)
            a_data[index_monitoring_controllimit].treeItemFlags |= TTreeItemFlags.TIF_DISABLED;
          break;

        case TSignalMonitoring.SIGNAL_MONITORING_NONE:
          break;

        default:
          throw new ArgumentOutOfRangeException("Monitoring", "Unknown monitoring type.");
      }

      // With monitoring active and the same input/loop condition, the selected point locks item 7
      // + point. For example, point 3 locks item 10, while points 0 and 6 lock nothing extra.
      if (m_type_setpoint != TSignalMonitoring.SIGNAL_MONITORING_NONE)
      {
        if (input == 1 || CMain.getCountControlLoops(i_TypeControl) > 1)
        {
          switch (monitoring)
          {
            case 0:// C3
            case 6:// C5
              break;
            case 1://C6,M1
            case 2://M2
            case 3://M3
            case 4://M4
            case 5://M5
              a_data[index_monitoring_controllimit + monitoring].treeItemFlags |= TTreeItemFlags.TIF_DISABLED;
              break;
            default:
              throw new ArgumentOutOfRangeException("Monitoring", "C1, manual: unknown control point.");
          }
        }
      }
      return true;
    }//PostEditMonitoring

    public static CSimpleActionResult PostEditInputMonitoring(IList<ITreeItem> a_data, IApplicationInfo a_info,
                                                             IList<IDelayedOperation> a_delayedOperation)
    {
      // The interface case here is an input whose signal type in item 2 is "via interface".
      PostEditMonitoring(a_data[2].intValue == (int)TSignalType.SIGNAL_TYPE_VIA_INTERFACE, a_data);
      return true;
    }
    public static CSimpleActionResult PostEditSetPointMonitoring(IList<ITreeItem> a_data, IApplicationInfo a_info,
                                                             IList<IDelayedOperation> a_delayedOperation)
    {
      // Here item 2 holds the setpoint origin, so the interface case means the setpoint comes via
      // interface.
      PostEditMonitoring(a_data[2].intValue == (int)CMain.TSetpointOrigin.ORIGIN_SP_VIA_INTERFACE, a_data);
      return true;
    }

    /// <summary>
    /// Item 0 selects the origin (0 fixed, 1 manual, 2 via interface). Items 1 and 3 are enabled
    /// first. Any other origin value leaves them enabled and item 2 unchanged.
    /// </summary>
    public static CSimpleActionResult PostEditSetPointType(IList<ITreeItem> a_data, IApplicationInfo a_info,
                                                        IList<IDelayedOperation> a_delayedOperation)
    {
      int interfac = a_data[0].intValue;
      a_data[1].treeItemFlags &= ~TTreeItemFlags.TIF_DISABLED; // manual setpoint
      a_data[3].treeItemFlags &= ~TTreeItemFlags.TIF_DISABLED; // setpoint via interface

      switch (interfac)
      {
        case 0: // fixed
        case 1: // manual
          // A fixed or manual origin zeroes item 2.
          a_data[2].intValue = 0;
          break;
        case 2: // via interface
          a_data[1].treeItemFlags |= TTreeItemFlags.TIF_DISABLED; // manual setpoint
          a_data[3].treeItemFlags |= TTreeItemFlags.TIF_DISABLED; // setpoint via interface
          break;
      }//switch (interfac)
      return true;
    }//PostEditSetPointType


    /// <summary>
    /// The controller mask from getAOAssignedController decides which assignments stay valid. If a
    /// bit is clear, assignments in the matching slots that point to the modified controller (item
    /// 1) are cleared to 0.
    /// </summary>
    public static CSimpleActionResult PostEditOutputAssignmentDependancy(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
    {
      int iAssignableController = CMain.getAOAssignedController((CMain.TOutputAssignement)(a_data[0].intValue));
      int iModifiedController, iModified;

      iModifiedController = a_data[1].intValue;

      // Bit 0 clear: check the even slots 2, 4, 6 and 8.
      if ((iAssignableController & 0x01) != 0x01)
      {
        for (int i1 = 1; i1 <= 4; i1++)
        {
          if (a_data[2 * i1 + 0].intValue == iModifiedController)
          {
            a_data[2 * i1].intValue = 0;
          }
        }
        // Item 10 is folded onto controllers 1 to 5. For example, 7 gives 1 + 6 % 5 = 2. A value
        // of 0 gives 1 + (-1) = 0 because C# remainder keeps the sign, so it matches only
        // controller 0.
        iModified = 1 + (a_data[10].intValue - 1) % 5;
        if (iModified == iModifiedController)
        {
          a_data[10].intValue = 0;
        }
      }

      // Bit 1 clear: the same check runs on the odd slots 3, 5, 7 and 9 and on item 11.
      if ((iAssignableController & 0x02) != 0x02)
      {
        for (int i1 = 1; i1 <= 4; i1++)
        {
          if (a_data[2 * i1 + 1].intValue == iModifiedController)
          {
            a_data[2 * i1 + 1].intValue = 0;
          }
        }
        iModified = 1 + (a_data[11].intValue - 1) % 5;
        if (iModified == iModifiedController)
        {
          a_data[11].intValue = 0;
        }
      }
      return true;
    }//PostEditOutputAssignmentDependancy.cs

    public static CSimpleActionResult PostEditDOFunction(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
    {
      // Only functions 1 and 2 keep items 1 and 2. A function of 0, or any value above 2, resets
      // both to 0.
      if (a_data[0].intValue == 0 || a_data[0].intValue > 2)
      {
        a_data[1].intValue = 0;
        a_data[2].intValue = 0;
      }
      return true;
    }

    public static CSimpleActionResult PostEditDOSignal(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
    {

      // Choosing limit violation as the signal resets item 1 to 0.
      if (a_data[0].intValue == (int)CMain.TDOSignal.DO_SIGNAL_LIMIT_VIOLATION)
      {
        a_data[1].intValue = 0;
      }
      return true;
    }


    /// <summary>
    /// Item 0 is the function, and item 1 the assignment, compared here against DO6 values. The i1
    /// increments only step through the slots, so iNextValue is always 1. The checks below are
    /// independent, and a later match overwrites an earlier one.
    /// </summary>
    public static CSimpleActionResult PostEditDO5Function(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
    {
      int i1 = 0;
      int iSwitch = a_data[i1++].intValue;
      int iNextValue = i1;
      CMain.TOutputSignalDO6 i_do6 = (CMain.TOutputSignalDO6)(a_data[i1].intValue);
      i1++;
      if (iSwitch == (int)CMain.TDOFunction.DO_SIGNAL_THREE_POINT_STEP)
        if (i_do6 == CMain.TOutputSignalDO6.DO_ASSIGN_3STEP_SO1_DO2 || i_do6 == CMain.TOutputSignalDO6.DO_ASSIGN_3STEP_SO2_DO4)
          a_data[iNextValue].intValue = 0; // output and down assigned twice (standard)

      // Acceleration or deceleration permitted forces the matching DO5 assignment into item 1.
      if (iSwitch == (int)CMain.TDOFunction.DO_SIGNAL_ACC_PERMITTED)
      {
        a_data[iNextValue].intValue = (int)CMain.TOutputSignalDO5.DO_ASSIGN_ACC_PERMITTED;
      }
      if (iSwitch == (int)CMain.TDOFunction.DO_SIGNAL_DEC_PERMITTED)
      {
        a_data[iNextValue].intValue = (int)CMain.TOutputSignalDO5.DO_ASSIGN_DEC_PERMITTED;
      }

      return true;
    }//PostEditDO.cs

    /// <summary>
    /// This mirrors PostEditDO5Function, but the assignment in item 1 is compared against DO5
    /// values. It writes the same DO5 constants for the acceleration and deceleration functions.
    /// </summary>
    public static CSimpleActionResult PostEditDO6Function(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
    {
      int i1 = 0;
      int iSwitch = a_data[i1++].intValue;
      int iNextValue = i1;
      CMain.TOutputSignalDO5 i_do5 = (CMain.TOutputSignalDO5)(a_data[i1].intValue);
      i1++;
      if (iSwitch == (int)CMain.TDOFunction.DO_SIGNAL_THREE_POINT_STEP)
        if (i_do5 == CMain.TOutputSignalDO5.DO_ASSIGN_3STEP_SO1_DO1 || i_do5 == CMain.TOutputSignalDO5.DO_ASSIGN_3STEP_SO2_DO3)
          a_data[iNextValue].intValue = 0; // output and down assigned twice (standard)

      if (iSwitch == (int)CMain.TDOFunction.DO_SIGNAL_ACC_PERMITTED)
      {
        a_data[iNextValue].intValue = (int)CMain.TOutputSignalDO5.DO_ASSIGN_ACC_PERMITTED;
      }
      if (iSwitch == (int)CMain.TDOFunction.DO_SIGNAL_DEC_PERMITTED)
      {
        a_data[iNextValue].intValue = (int)CMain.TOutputSignalDO5.DO_ASSIGN_DEC_PERMITTED;
      }

      return true;
    }//PostEditDO.cs

    public static CSimpleActionResult PostEditRestartCondition(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
    {
      int i1;

      // Enable items 1 to 5 before locking at most one of them.
      for (i1 = 1; i1 <= 5; i1++)
      {
        a_data[i1].treeItemFlags &= ~TTreeItemFlags.TIF_DISABLED;
      }

      if (a_data[0].intValue == 0)
        return true;

      i1 = 1;
      // Each non-zero value maps cyclically onto items 1 to 5. For example, 7 gives 1 + 6 % 5 = 2,
      // so item 2 is locked.
      i1 += (a_data[0].intValue - 1) % 5;
      a_data[i1].treeItemFlags |= TTreeItemFlags.TIF_DISABLED;
      return true;
    }//PostEditRestart.cs

    public static CSimpleActionResult PostEditSetPointCount(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
    {
      int i1;

      // Items 1 to 9 form three-item groups and are all enabled first.
      for (i1 = 1; i1 <= 9; i1++)
      {
        a_data[i1].treeItemFlags &= ~TTreeItemFlags.TIF_DISABLED;
      }

      i1 = 1;
      // A count of n locks the first n - 1 groups. For example, a count of 3 locks items 1 to 6,
      // and a count of 0 or 1 locks none.
      for (int i2 = 2; i2 <= a_data[0].intValue; i2++)
      {
        a_data[i1 + 0].treeItemFlags |= TTreeItemFlags.TIF_DISABLED;
        a_data[i1 + 1].treeItemFlags |= TTreeItemFlags.TIF_DISABLED;
        a_data[i1 + 2].treeItemFlags |= TTreeItemFlags.TIF_DISABLED;
        i1 += 3;
      }
      return true;
    }//PostEditAO

    public static CSimpleActionResult PostEditResetAO(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
    {
      int i1;

      // Defaults are written only when item 0 is 0. Any other value leaves items 1 to 8 untouched.
      if (a_data[0].intValue != 0)
        return true;

      i1 = 1;
      for (; i1 <= 2; i1++)
      {
        a_data[i1].intValue = 1;
      }
      // This loop continues from i1 = 3, left by the first loop, so items 3 to 8 become 0 after
      // items 1 and 2 were set to 1.
      for (; i1 <= 8; i1++)
      {
        a_data[i1].intValue = 0;
      }
      return true;
    }

    public static CSimpleActionResult PostEditResetSO(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
    {
      int i1;

      // When item 0 is 0, item 1 becomes 0, item 2 becomes 1 and items 3 to 7 become 0.
      if (a_data[0].intValue != 0)
        return true;

      i1 = 1;
      a_data[i1].intValue = 0;
      i1++;
      a_data[i1].intValue = 1;
      i1++;
      for (; i1 <= 7; i1++)
      {
        a_data[i1].intValue = 0;
      }
      return true;
    }
    public static CSimpleActionResult PostEditResetAI(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
    {
      int i1 = 0;

      double dMin = a_data[i1].doubleValue; i1 += 1; //inner minimum
      double dMax = a_data[i1].doubleValue; i1 += 1; //inner maximum

      // Items 2 and 3 are moved together. If either is below the inner minimum, both become the
      // minimum. For example, with a minimum of 0, the pair -5 and 50 becomes 0 and 0.
      if ((a_data[i1].doubleValue < dMin) || (a_data[i1 + 1].doubleValue < dMin)) //outer minimun
      {
        a_data[i1].doubleValue = dMin;
        a_data[i1 + 1].doubleValue = dMin;
      }

      // This check runs after the minimum check. If either value is above the maximum, both are
      // set to the maximum.
      if ((a_data[i1].doubleValue > dMax) || (a_data[i1 + 1].doubleValue > dMax)) //outer maximum
      {
        a_data[i1].doubleValue = dMax;
        a_data[i1 + 1].doubleValue = dMax;
      }

      return true;
    }//PostEditAIrangereset.cs


    /// <summary>
    /// Items 0 and 1 give the range. Four groups of three follow, starting at items 2, 5, 8 and 11:
    /// a value, then its lower and upper limit.
    /// </summary>
    public static CSimpleActionResult PostEditResetSPI(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
    {
      int i1 = 0;
      double dMin = a_data[i1].doubleValue; i1++;
      double dMax = a_data[i1].doubleValue; i1++;

      for (int i2 = 1; i2 <= 4; i2++)
      {
        // Each group's limits are overwritten with the full range before the value is clamped.
        a_data[i1 + 1].doubleValue = dMin;
        a_data[i1 + 2].doubleValue = dMax;
        if (a_data[i1 + 1].doubleValue > a_data[i1 + 2].doubleValue)
        {
          a_data[i1 + 1].doubleValue = dMin;
          a_data[i1 + 2].doubleValue = dMax;
        }
        // Clamp the group's value into the range [dMin, dMax].
        if (a_data[i1].doubleValue < dMin)
          a_data[i1 + 0].doubleValue = dMin;

        if (a_data[i1].doubleValue > dMax)
          a_data[i1 + 0].doubleValue = dMax;

        i1 += 3;
      }
      return true;
    }//PostEditSPIrangereset.cs

    public static CSimpleActionResult PostEditDigitalausgangOderSchaltausgang(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperation)
    {
      // A positive value in either item 0 or item 1 sets the alarm item to "enabled, not visible".
      if (a_data[0].intValue > 0 || a_data[1].intValue > 0) 
      {
        a_data[2].intValue = (int)CMain.TEnableAlarm.ALARM_ENABLE_NOT_VISIBLE;
      }
      return true;
    }//PostEditDigitalausgangOderSchaltausgang.cs
    
    public static CSimpleActionResult PostReadFirmwareversionOderBuildnummer(IList<ITreeItem> a_Data, IApplicationInfo a_ApplicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
      #region Firmware Version differenciate minor and hotfix
      int current_version_nr = a_ApplicationInfo.getDatabase().versionTable.currentVersionNr;
      // For database version numbers below 120, item 0 keeps its read value.
      if (current_version_nr < 120)
      {
        return true;
      }
      else
      {
        string version = a_Data[1].Value;
        version += ".";
        // Item 0 becomes major "." followed by the minor part padded to three digits. For example,
        // "2" and "7" give "2.007". Longer values are not truncated.
        version += a_Data[2].Value.PadLeft(3, '0');
        a_Data[0].Value = version;
      }
      #endregion
      return true;
    }//PostReadFirmwareversionOderBuildnummer.cs

  }//class CEdit
}//namespace
