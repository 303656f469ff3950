/*
 * Runs a pre-download check for two parameter layouts. It reads a flat list of tree-item
 * parameters in a fixed order and fills a modal overview window with them. Each check method walks
 * a_params with a single index cursor, so every read must match the order the caller used to build
 * the list, and the operating mode read from the list picks the block layout that follows.
 * Filling-level modes build a tank drawing from container data plus a table of four media, while
 * the flow and pressure modes show a single medium. The dialog result decides whether the check
 * passes, and at the adjustment user level a plain OK/Cancel prompt replaces the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Globalization;

using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;


namespace IXRIRIO.Trovis5006_TV4
{
    public partial class CMain
    {
        /// <summary>
        /// Reads a layout with four option strings at slots 0 to 3, the cell-range slot at 4 and
        /// the operating mode at 5, followed by a block that depends on the mode. The bool result
        /// of the prompt or dialog is converted to CSimpleActionResult on return, and
        /// a_delayedOperations is not used here.
        /// </summary>
        public static CSimpleActionResult CheckBeforeDownload_210(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // The language is set first so that every getString call below, including the text of
            // the adjustment prompt, uses the application's language.
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            // This is the single read cursor into a_params. Each direct read advances it by one,
            // and helpers that take ref index advance it by the size of their own block.
            int index = 0;

            // Supplies medium objects by kind index. In flow mode it also receives the medium back
            // once the dialog is confirmed.
            CObject5006_200 objectData = new CObject5006_200();
            // Starts as true so that an unhandled mode, which only shows a message, still lets the
            // check pass.
            bool btest = true;

            int nAccessLevel = ((IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode")).getUserLevel();
            // User level 2 skips the overview and reads no parameters. The result is true only
            // when the user clicks OK in the prompt.
            if (nAccessLevel == 2) // Adjustment level
            {
                return (CSimpleActionResult)((((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(
                    CStaticLanguage.rm.getString("STR_OVERVIEW_ADJUSTMENT"),
                    a_applicationInfo.applicationTitle,
                    ProviderMessageBoxButtons.MBBUTTON_OKCANCEL,
                    ProviderMessageBoxIcon.MBICON_INFORMATION,
                    ProviderMessageBoxDefaultButton.MBDEFBUTTON_BUTTON1)
                    == ProviderMessageBoxResultEx.MBRESULTEX_OK));
            }

            COverviewWindow w = new COverviewWindow(a_applicationInfo);
            // Owning the dialog by the main window keeps the modal overview tied to that window.
            w.Owner = System.Windows.Application.Current.MainWindow;
            w.optionBargraphText = a_params[index].Value; index++;
            w.optionBargraphValue = a_params[index].Value; index++;
            w.optionRecognitionText = a_params[index].Value; index++;
            w.optionRecognitionValue = a_params[index].Value; index++;
            // Cleared first so that the field stays empty when the protocol library is not
            // SdcSSP5GUI.
            w.cellRangeSspID = "";
            if (a_applicationInfo.getDatabase().currentMainTable.currentSdcProtocolTable.library == "SdcSSP5GUI")
            {
                w.cellRangeSspID = a_params[index].Value;
            }
            // The slot is consumed whether or not it was read, so the mode always sits at slot 5
            // whatever the protocol library is.
            index++;

            // The integer is cast without a range check, and any value not handled by a case ends
            // up in default.
            TOperatingMode mode = (TOperatingMode)a_params[index].intValue; index++;
            switch (mode)
            {
                // Filling level measurement
                //
                case TOperatingMode.MODE_FILLING_LEVEL:
                    {
                        // Tank drawing
                        //
                        CTankDrawingCreator tank = new CTankDrawingCreator(System.Windows.Application.Current.MainWindow);
                        tank.isOverview = true;
                        // TAG-text
                        w.TAGName = a_params[index].Value; index++;
                        // MCN / UCW
                        int nmodeMCN = a_params[index].intValue; index++;
                        // A value of 0 sets bMCN on the drawing. Any other value leaves bMCN as
                        // the creator initialised it.
                        if (nmodeMCN == 0) { tank.bMCN = true; }

                        // Limits

                        // limit 1
                        w.legendText1 = CStaticLanguage.rm.getString("strOverviewLegendText1");
                        // Each limit takes two slots, the limit mode first and then its value as a
                        // percentage. The mode feeds the legend and the value feeds the drawing.
                        var enumLimitMode1 = (TMinMaxLimit)a_params[index].intValue; index++;
                        w.legendValue1 = CStaticLanguage.rm.getString("strOverviewAlarm1") + " " + w.getAlarmText(enumLimitMode1);
                        // value limit 1
                        var valLimit1 = (double)a_params[index].doubleValue; index++;
                        // The $VALUE$ placeholder gets the limit with no fractional digits in
                        // invariant culture, so 85.6 appears as 86.
                        tank.textLimit1 = CStaticLanguage.rm.getString("strOverviewAlarm1Token").Replace("$VALUE$", valLimit1.ToString("0.", CultureInfo.InvariantCulture));
                        // limit 2
                        w.legendText2 = CStaticLanguage.rm.getString("strOverviewLegendText2");
                        var enumLimitMode2 = (TMinMaxLimit)a_params[index].intValue; index++;
                        w.legendValue2 = CStaticLanguage.rm.getString("strOverviewAlarm2") + " " + w.getAlarmText(enumLimitMode2);
                        // value limit 2
                        var valLimit2 = (double)a_params[index].doubleValue; index++;
                        tank.textLimit2 = CStaticLanguage.rm.getString("strOverviewAlarm2Token").Replace("$VALUE$", valLimit2.ToString("0.", CultureInfo.InvariantCulture));

                        CContainer container = new CContainer();
                        // Reads the container block and moves index past it. The medium reads
                        // below, and the look-ahead for minDP100, depend on index having been
                        // advanced here.
                        container.extractData(a_params, ref index);

                        //--- Shape
                        tank.type = container.Type;
                        //--- Dimensions
                        tank.bottom = container.Bottom;
                        tank.D = container.Diameter;
                        tank.L = container.Length;
                        tank.Hmark = container.Hmark;
                        tank.angle = container.Angle;
                        tank.radius = container.Radius;
                        // The limits are percentages of the container volume V, converted to
                        // heights. With V = 2000 and valLimit1 = 80, GetFillingHeight receives
                        // 1600.
                        tank.limit1 = container.GetFillingHeight(container.V * valLimit1 / 100.0);
                        tank.limit2 = container.GetFillingHeight(container.V * valLimit2 / 100.0);

                        // characteristic
                        tank.characteristic = new Point[16];
                        // Exactly 16 points are copied, so container.Line needs at least 16 rows,
                        // with x in column 0 and y in column 1.
                        for (int i = 0; i < 16; i++)
                        {
                            tank.characteristic[i] = new Point(container.Line[i, 0], container.Line[i, 1]);
                        }

                        // Every tank field, including the limits and the characteristic, has to be
                        // set before this call, because the drawing is created from them here.
                        w.tank = tank.createTankDrawing();

                        // Medium
                        //
                        w.minDP100 = a_params[index + 10].doubleValue;
                        // minDP100 was seeded just above from the parameter ten slots past the
                        // cursor without advancing it, and maxDP100 starts at 0.0. The loop then
                        // widens both with each medium's DP100. With values 50, 120, 80 and 200,
                        // max ends at 200 and min at the smaller of the seed and 50.
                        w.maxDP100 = 0.0;

                        // Four rows of ten display strings, one row per medium, are handed to the
                        // window as a jagged array.
                        var mediumTex = new string[4][];
                        for (int i = 0; i < 4; i++)
                        {
                            // Each medium block starts with its kind index. ExtractData then reads
                            // the rest of the block and advances index, so the four blocks are
                            // read back to back.
                            int medIndex = a_params[index].intValue; index++;
                            // getMedium turns the kind index into a medium object, which
                            // ExtractData then fills from the parameters.
                            CMedium medium = objectData.getMedium(medIndex);
                            medium.ExtractData(a_params, ref index);
                            mediumTex[i] = new string[10];
                            mediumTex[i][0] = medium.gasName;
                            mediumTex[i][1] = medium.gasUnit;
                            // Columns 2 to 4 and 9 use two decimals, and columns 5 to 7 are
                            // rounded to whole numbers. All use invariant culture, so the text
                            // does not depend on the user's locale.
                            mediumTex[i][2] = medium.MCN.ToString("0.00", CultureInfo.InvariantCulture);
                            mediumTex[i][3] = medium.SCN.ToString("0.00", CultureInfo.InvariantCulture);
                            mediumTex[i][4] = medium.UCW.ToString("0.00", CultureInfo.InvariantCulture);
                            mediumTex[i][5] = medium.limitOperatingInPercent.ToString("0.", CultureInfo.InvariantCulture);
                            mediumTex[i][6] = medium.DP0.ToString("0.", CultureInfo.InvariantCulture);
                            mediumTex[i][7] = medium.DP100.ToString("0.", CultureInfo.InvariantCulture);
                            // Column 8 is a fixed unit string and is not read from the parameters.
                            mediumTex[i][8] = "bar";
                            mediumTex[i][9] = medium.rPressure.ToString("0.00", CultureInfo.InvariantCulture);

                            if (medium.DP100 < w.minDP100)
                            {
                                w.minDP100 = medium.DP100;
                            }
                            if (medium.DP100 > w.maxDP100)
                            {
                                w.maxDP100 = medium.DP100;
                            }
                        }
                        w.setMediumData(mediumTex);

                        w.isModeStandard = true;
                        // The nullable dialog result is cast to bool. It is true when the user
                        // confirms, and that lets the check pass.
                        btest = (bool)w.ShowDialog();
                    }
                    break;
                //---------------------------------------------------------------------------
                // Flow rate measurement
                //
                case TOperatingMode.MODE_FLOW_RATE:
                    {
                        // TAG-text
                        w.TAGText = CStaticLanguage.rm.getString("strOverviewFlowTAG");
                        // Unlike the filling-level branch of this method, the flow branch also
                        // sets the TAG label text.
                        w.TAGName = a_params[index].Value; index++;


                        // Remembers the slot after the TAG name and skips it. That slot is
                        // overwritten with 0 just before the dialog opens.
                        int tankindex = index; index++;
                        //--- Limits

                        // limit 1
                        w.legendText1 = CStaticLanguage.rm.getString("strOverviewFlowAlarm1");
                        // In flow mode a limit's mode and value are read together and combined
                        // into one legend line: the token with the value, followed by the alarm
                        // text.
                        var enumLimitMode1 = (TMinMaxLimit)a_params[index].intValue; index++;
                        var valLimit1 = (double)a_params[index].doubleValue; index++;
                        w.legendValue1 = CStaticLanguage.rm.getString("strOverviewAlarm1Token").Replace("$VALUE$", valLimit1.ToString("0.", CultureInfo.InvariantCulture)) + " " + w.getAlarmText(enumLimitMode1);
                        // limit 2
                        w.legendText2 = CStaticLanguage.rm.getString("strOverviewFlowAlarm2");
                        var enumLimitMode2 = (TMinMaxLimit)a_params[index].intValue; index++;
                        var valLimit2 = (double)a_params[index].doubleValue; index++;
                        w.legendValue2 = CStaticLanguage.rm.getString("strOverviewAlarm2Token").Replace("$VALUE$", valLimit2.ToString("0.", CultureInfo.InvariantCulture)) + " " + w.getAlarmText(enumLimitMode2);

                        // Four fixed slots follow the limits, in this order: DP100, the MCN value,
                        // its unit and the tank pressure unit.
                        var dp100 = (double)a_params[index].doubleValue; index++;
                        var mcn = (double)a_params[index].doubleValue; index++;
                        var mcnUnit = a_params[index].Value; index++;
                        var pTankUnit = a_params[index].Value; index++;


                        // Medium
                        //
                        int medIndex = a_params[index].intValue; index++;
                        CMedium medium = objectData.getMedium(medIndex);
                        medium.ExtractData(a_params, ref index);

                        w.flowMediumName = medium.gasName;
                        w.flowMediumUnit = mcnUnit;
                        w.flowMCN = mcn.ToString("0.00", CultureInfo.InvariantCulture) + " " + mcnUnit;
                        // DP100 is rounded and given a fixed mbar suffix, while MCN keeps two
                        // decimals and takes the unit read from the parameters.
                        w.flowDP100 = dp100.ToString("0.", CultureInfo.InvariantCulture) + " mbar";
                        w.flowPTank = medium.rPressure.ToString("0.00", CultureInfo.InvariantCulture) + " " + pTankUnit;

                        // With a single medium the bargraph range collapses to one value, because
                        // min and max are both DP100.
                        w.minDP100 = dp100;
                        w.maxDP100 = dp100;

                        w.isModeFlow = true;

                        // This writes into the caller's parameter list, so the caller sees the 0
                        // whatever the dialog result is.
                        a_params[tankindex].intValue = 0;

                        btest = (bool)w.ShowDialog();
                        if (btest)
                        {
                            // Runs only on confirmation. setMedium stores the extracted medium in
                            // objectData under the kind read from the slot at the cursor, just
                            // after the medium block.
                            for (int i = 2; i <= 4; i++)
                            {
                                int intKindOfMedium = a_params[index].intValue;
                                objectData.setMedium(intKindOfMedium, medium);
                            }
                        }

                        //---
                    }
                    break;
                // An unhandled mode only shows an information message. btest keeps its initial
                // true, so the check still passes.
                default:
                    ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(
                   CStaticLanguage.rm.getString("STR_MSG_6"),
                   a_applicationInfo.applicationTitle,
                   ProviderMessageBoxButtons.MBBUTTON_OK,
                   ProviderMessageBoxIcon.MBICON_INFORMATION,
                   ProviderMessageBoxDefaultButton.MBDEFBUTTON_BUTTON1);
                    break;
            }


            // The bool is converted to CSimpleActionResult, the same conversion the
            // adjustment-level branch uses.
            return (btest);
        }

        //---------------------------------------------------------------------------
        public static CSimpleActionResult CheckBeforeDownload_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // Follows the same steps as the check above. This layout, though, starts with a
            // revision number that switches optional display rows on or off and moves every later
            // slot.
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            int index = 0;
            // Supplies CMedium300 objects through getMedium300 and getMedium. In the flow, counter
            // and pressure modes it receives the medium back once the dialog is confirmed.
            CObject5006_300 objectData = new CObject5006_300();
            bool btest = true;


            int nAccessLevel = ((IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode")).getUserLevel();
            // The same adjustment-level shortcut as in the other check: an OK/Cancel prompt
            // replaces the overview and decides the result.
            if (nAccessLevel == 2) // Adjustment level
            {
                return (CSimpleActionResult)((((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(
                    CStaticLanguage.rm.getString("STR_OVERVIEW_ADJUSTMENT"),
                    a_applicationInfo.applicationTitle,
                    ProviderMessageBoxButtons.MBBUTTON_OKCANCEL,
                    ProviderMessageBoxIcon.MBICON_INFORMATION,
                    ProviderMessageBoxDefaultButton.MBDEFBUTTON_BUTTON1)
                    == ProviderMessageBoxResultEx.MBRESULTEX_OK));
            }

            COverviewWindow w = new COverviewWindow(a_applicationInfo);
            w.Owner = System.Windows.Application.Current.MainWindow;
            // The revision switches features by threshold. A revision of 305 turns on only the LCD
            // row, 310 or more turns on both the LCD and battery rows, and anything below 300
            // turns on neither.
            int intRevision = a_params[index].intValue; index++;
            w.isModeLCD = (intRevision >= 300);
            w.isModeBatterie = (intRevision >= 310);

            w.optionBargraphText = a_params[index].Value; index++;
            w.optionBargraphValue = a_params[index].Value; index++;
            w.optionRecognitionText = a_params[index].Value; index++;
            w.optionRecognitionValue = a_params[index].Value; index++;
            w.optionLCDText = a_params[index].Value; index++;
            w.optionLCDValue = a_params[index].Value; index++;
            // The battery slots exist only from revision 310 and shift everything after them by
            // two. The cell-range slot is at 7 below 310 and at 9 from 310, and the mode is at 8
            // or 10.
            if (intRevision >= 310)
            {
                w.optionBatterieText = a_params[index].Value; index++;
                w.optionBatterieValue = a_params[index].Value; index++;
            }
            w.cellRangeSspID = "";
            if (a_applicationInfo.getDatabase().currentMainTable.currentSdcProtocolTable.library == "SdcSSP5GUI")
            {
                w.cellRangeSspID = a_params[index].Value;
            }
            // The slot is consumed even when it is not read, which keeps the mode at a fixed
            // offset for each revision.
            index++;

            TOperatingMode mode = (TOperatingMode)a_params[index].intValue; index++;
            switch (mode)
            {
                // Filling level measurement
                //
                case TOperatingMode.MODE_FILLING_LEVEL:
                // The truck variant shares the standard filling-level layout and display.
                case TOperatingMode.MODE_FILLING_LEVEL_TRUCK:
                    {
                        // Tank drawing
                        //
                        CTankDrawingCreator tank = new CTankDrawingCreator(System.Windows.Application.Current.MainWindow);
                        tank.isOverview = true;
                        // TAG-text
                        w.TAGText = CStaticLanguage.rm.getString("strOverviewTAG");
                        w.TAGName = a_params[index].Value; index++;
                        // MCN / UCW
                        int nmodeMCN = a_params[index].intValue; index++;
                        // A value of 0 selects MCN for the drawing, as in the other layout.
                        if (nmodeMCN == 0) { tank.bMCN = true; }

                        // Limits

                        // limit 1
                        w.legendText1 = CStaticLanguage.rm.getString("strOverviewLegendText1");
                        var enumLimitMode1 = (TMinMaxLimit)a_params[index].intValue; index++;
                        w.legendValue1 = CStaticLanguage.rm.getString("strOverviewAlarm1") + " " + w.getAlarmText(enumLimitMode1);
                        // value limit 1
                        var valLimit1 = (double)a_params[index].doubleValue; index++;
                        tank.textLimit1 = CStaticLanguage.rm.getString("strOverviewAlarm1Token").Replace("$VALUE$", valLimit1.ToString("0.", CultureInfo.InvariantCulture));
                        // limit 2
                        w.legendText2 = CStaticLanguage.rm.getString("strOverviewLegendText2");
                        var enumLimitMode2 = (TMinMaxLimit)a_params[index].intValue; index++;
                        w.legendValue2 = CStaticLanguage.rm.getString("strOverviewAlarm2") + " " + w.getAlarmText(enumLimitMode2);
                        // value limit 2
                        var valLimit2 = (double)a_params[index].doubleValue; index++;
                        tank.textLimit2 = CStaticLanguage.rm.getString("strOverviewAlarm2Token").Replace("$VALUE$", valLimit2.ToString("0.", CultureInfo.InvariantCulture));

                        // CContainer300 reads its own block layout. Afterwards index has to point
                        // at the first medium's kind slot, because the minimum seed below looks
                        // ten slots past it.
                        CContainer300 container = new CContainer300();
                        container.extractData(a_params, ref index);

                        //--- Shape
                        tank.type = container.Type;
                        //--- Dimensions
                        tank.bottom = container.Bottom;
                        tank.D = container.Diameter;
                        tank.L = container.Length;
                        tank.Hmark = container.Hmark;
                        tank.angle = container.Angle;
                        tank.radius = container.Radius;
                        // Limit percentages are converted to heights through the container volume,
                        // as in the 210 branch: V = 500 and 20 percent pass 100 to
                        // GetFillingHeight.
                        tank.limit1 = container.GetFillingHeight(container.V * valLimit1 / 100.0);
                        tank.limit2 = container.GetFillingHeight(container.V * valLimit2 / 100.0);

                        // characteristic
                        tank.characteristic = new Point[16];
                        for (int i = 0; i < 16; i++)
                        {
                            tank.characteristic[i] = new Point(container.Line[i, 0], container.Line[i, 1]);
                        }

                        w.tank = tank.createTankDrawing();

                        // Medium
                        //
                        w.minDP100 = a_params[index + 10].doubleValue;
                        // As in the other layout, the minimum is seeded from ten slots ahead
                        // without moving the cursor, and the maximum from 0.0, before the four
                        // media are scanned.
                        w.maxDP100 = 0.0;

                        var mediumTex = new string[4][];
                        for (int i = 0; i < 4; i++)
                        {
                            int medIndex = a_params[index].intValue; index++;
                            // getMedium300 returns CMedium300 directly, and its ExtractData reads
                            // this layout's medium block and advances index.
                            CMedium300 medium = objectData.getMedium300(medIndex);
                            medium.ExtractData(a_params, ref index);
                            mediumTex[i] = new string[10];
                            mediumTex[i][0] = medium.gasName;
                            mediumTex[i][1] = medium.gasUnit;
                            mediumTex[i][2] = medium.MCN.ToString("0.00", CultureInfo.InvariantCulture);
                            mediumTex[i][3] = medium.SCN.ToString("0.00", CultureInfo.InvariantCulture);
                            mediumTex[i][4] = medium.UCW.ToString("0.00", CultureInfo.InvariantCulture);
                            mediumTex[i][5] = medium.limitOperatingInPercent.ToString("0.", CultureInfo.InvariantCulture);
                            mediumTex[i][6] = medium.DP0.ToString("0.", CultureInfo.InvariantCulture);
                            mediumTex[i][7] = medium.DP100.ToString("0.", CultureInfo.InvariantCulture);
                            // Column 8 is a fixed unit string here as well.
                            mediumTex[i][8] = "bar";
                            mediumTex[i][9] = medium.rPressure.ToString("0.00", CultureInfo.InvariantCulture);

                            if (medium.DP100 < w.minDP100)
                            {
                                w.minDP100 = medium.DP100;
                            }
                            if (medium.DP100 > w.maxDP100)
                            {
                                w.maxDP100 = medium.DP100;
                            }
                        }
                        w.setMediumData(mediumTex);

                        w.isModeStandard = true;
                        // Confirming the dialog returns true, and cancelling it returns false.
                        btest = (bool)w.ShowDialog();
                    }
                    break;
                //---------------------------------------------------------------------------
                // Flow rate measurement
                //
                case TOperatingMode.MODE_FLOW_RATE:
                    {
                        // TAG-text
                        w.TAGText = CStaticLanguage.rm.getString("strOverviewFlowTAG");
                        w.TAGName = a_params[index].Value; index++;
                        // The skipped slot is reset to 0 in the caller's list before the dialog is
                        // shown.
                        int tankindex = index; index++;
                        //--- Limits

                        w.legendText1 = CStaticLanguage.rm.getString("strOverviewFlowAlarm1");
                        var enumLimitMode1 = (TMinMaxLimit)a_params[index].intValue; index++;
                        var valLimit1 = (double)a_params[index].doubleValue; index++;
                        w.legendValue1 = CStaticLanguage.rm.getString("strOverviewAlarm1Token").Replace("$VALUE$", valLimit1.ToString("0.", CultureInfo.InvariantCulture)) + " " + w.getAlarmText(enumLimitMode1);
                        // limit 2
                        w.legendText2 = CStaticLanguage.rm.getString("strOverviewFlowAlarm2");
                        var enumLimitMode2 = (TMinMaxLimit)a_params[index].intValue; index++;
                        var valLimit2 = (double)a_params[index].doubleValue; index++;
                        w.legendValue2 = CStaticLanguage.rm.getString("strOverviewAlarm2Token").Replace("$VALUE$", valLimit2.ToString("0.", CultureInfo.InvariantCulture)) + " " + w.getAlarmText(enumLimitMode2);

                        var dp100 = (double)a_params[index].doubleValue; index++;
                        var mcn = (double)a_params[index].doubleValue; index++;
                        var mcnUnit = a_params[index].Value; index++;
                        // The tank pressure unit is built from two slots joined by a space, so
                        // this block uses one more slot than the flow block of the other layout.
                        var pTankUnit = a_params[index].Value + " " + a_params[index + 1].Value; index += 2;

                        // Medium
                        //
                        int medIndex = a_params[index].intValue; index++;
                        // The result of getMedium is cast to CMedium300. The cast throws
                        // InvalidCastException if the object for this kind is of another type.
                        CMedium300 medium = (CMedium300)objectData.getMedium(medIndex);
                        medium.ExtractData(a_params, ref index);

                        w.flowMediumName = medium.gasName;
                        w.flowMediumUnit = mcnUnit;
                        w.flowMCN = mcn.ToString("0.00", CultureInfo.InvariantCulture) + " " + mcnUnit;
                        w.flowDP100 = dp100.ToString("0.", CultureInfo.InvariantCulture) + " mbar";
                        // The tank pressure shown uses the medium's rPressure with two decimals,
                        // followed by the two-part unit.
                        w.flowPTank = medium.rPressure.ToString("0.00", CultureInfo.InvariantCulture) + " " + pTankUnit;

                        w.minDP100 = dp100;
                        w.maxDP100 = dp100;

                        w.isModeFlow = true;

                        // Written before ShowDialog, so the caller's list holds 0 here even if the
                        // user cancels.
                        a_params[tankindex].intValue = 0;

                        btest = (bool)w.ShowDialog();
                        if (btest)
                        {
                            // Runs only after confirmation and stores the medium in objectData
                            // under the kind read at the cursor.
                            for (int i = 2; i <= 4; i++)
                            {
                                int intKindOfMedium = a_params[index].intValue;
                                objectData.setMedium(intKindOfMedium, medium);
                            }
                        }
                    }
                    break;
                // Counter mode reads only one limit, and the second legend row shows counter text
                // instead of a limit.
                case TOperatingMode.MODE_FLOW_RATE_COUNTER:
                    {
                        // TAG-text
                        w.TAGText = CStaticLanguage.rm.getString("strOverviewFlowTAG");
                        w.TAGName = a_params[index].Value; index++;
                        int tankindex = index; index++;
                        //--- Limits
                        w.legendText1 = CStaticLanguage.rm.getString("strOverviewFlowAlarm1");
                        var enumLimitMode1 = (TMinMaxLimit)a_params[index].intValue; index++;
                        var valLimit1 = (double)a_params[index].doubleValue; index++;
                        w.legendValue1 = CStaticLanguage.rm.getString("strOverviewAlarm1Token").Replace("$VALUE$", valLimit1.ToString("0.", CultureInfo.InvariantCulture)) + " " + w.getAlarmText(enumLimitMode1);

                        var dp100 = (double)a_params[index].doubleValue; index++;
                        var mcn = (double)a_params[index].doubleValue; index++;
                        var mcnUnit = a_params[index].Value; index++;
                        // The same two-slot pressure unit as in the flow branch, read just before
                        // the counter text.
                        var pTankUnit = a_params[index].Value + " " + a_params[index + 1].Value; index += 2;

                        w.legendText2 = CStaticLanguage.rm.getString("strOverviewFlowCounter");
                        // The counter text is two slots joined by a space, read after the pressure
                        // unit and before the medium block.
                        w.legendValue2 = a_params[index].Value + " " + a_params[index + 1].Value; index += 2;

                        // Medium
                        //
                        int medIndex = a_params[index].intValue; index++;
                        CMedium300 medium = (CMedium300)objectData.getMedium(medIndex);
                        medium.ExtractData(a_params, ref index);

                        w.flowMediumName = medium.gasName;
                        w.flowMediumUnit = mcnUnit;
                        w.flowMCN = mcn.ToString("0.00", CultureInfo.InvariantCulture) + " " + mcnUnit;
                        w.flowDP100 = dp100.ToString("0.", CultureInfo.InvariantCulture) + " mbar";
                        w.flowPTank = medium.rPressure.ToString("0.00", CultureInfo.InvariantCulture) + " " + pTankUnit;

                        w.minDP100 = dp100;
                        w.maxDP100 = dp100;

                        // Counter mode sets isModeFlowCount instead of isModeFlow and turns off
                        // isRow2TextBox.
                        w.isModeFlowCount = true;
                        w.isRow2TextBox = false;

                        // The skipped slot is cleared to 0 in the caller's list, as in the other
                        // flow branches.
                        a_params[tankindex].intValue = 0;

                        btest = (bool)w.ShowDialog();
                        if (btest)
                        {
                            for (int i = 2; i <= 4; i++)
                            {
                                int intKindOfMedium = a_params[index].intValue;
                                objectData.setMedium(intKindOfMedium, medium);
                            }
                        }
                    }
                    break;
                // Differential-pressure mode reads two limits like flow mode, but then reads DP0,
                // DP100 and a unit code instead of an MCN value.
                case TOperatingMode.MODE_PRESSURE_DIFF:
                    {
                        // TAG-text
                        w.TAGText = CStaticLanguage.rm.getString("strOverviewFlowTAG");
                        w.TAGName = a_params[index].Value; index++;
                        int tankindex = index; index++;

                        w.legendText1 = CStaticLanguage.rm.getString("strOverviewFlowAlarm1");
                        var enumLimitMode1 = (TMinMaxLimit)a_params[index].intValue; index++;
                        var valLimit1 = (double)a_params[index].doubleValue; index++;
                        w.legendValue1 = CStaticLanguage.rm.getString("strOverviewAlarm1Token").Replace("$VALUE$", valLimit1.ToString("0.", CultureInfo.InvariantCulture)) + " " + w.getAlarmText(enumLimitMode1);
                        // limit 2
                        w.legendText2 = CStaticLanguage.rm.getString("strOverviewFlowAlarm2");
                        var enumLimitMode2 = (TMinMaxLimit)a_params[index].intValue; index++;
                        var valLimit2 = (double)a_params[index].doubleValue; index++;
                        w.legendValue2 = CStaticLanguage.rm.getString("strOverviewAlarm2Token").Replace("$VALUE$", valLimit2.ToString("0.", CultureInfo.InvariantCulture)) + " " + w.getAlarmText(enumLimitMode2);

                        var dp0 = (double)a_params[index].doubleValue; index++;
                        var dp100 = (double)a_params[index].doubleValue; index++;
                        int intUnit = a_params[index].intValue; index++;
                        // Only dp100 is scaled by the factor for the unit code: with a factor of
                        // 1000, 0.25 becomes 250 before it is displayed and used as the range. dp0
                        // keeps its raw value and is shown with medUnit.
                        dp100 = dp100 * CMedium300.getDimensionFactor(intUnit);
                        var medUnit = a_params[index].Value; index++;
                        var pTankUnit = a_params[index].Value + " " + a_params[index + 1].Value; index += 2;

                        // Medium
                        //
                        int medIndex = a_params[index].intValue; index++;
                        CMedium300 medium = (CMedium300)objectData.getMedium(medIndex);
                        medium.ExtractData(a_params, ref index);

                        w.flowMediumName = medium.gasName;
                        w.flowMediumUnit = medUnit;
                        w.flowDP0 = dp0.ToString("0.00", CultureInfo.InvariantCulture) + " " + medUnit;
                        // Both differential values keep two decimals here, unlike the rounded
                        // DP100 of the flow modes.
                        w.flowDP100 = dp100.ToString("0.00", CultureInfo.InvariantCulture) + " mbar";
                        w.flowPTank = medium.rPressure.ToString("0.00", CultureInfo.InvariantCulture) + " " + pTankUnit;

                        // The bargraph range is the scaled dp100 for both the minimum and the
                        // maximum.
                        w.minDP100 = dp100;
                        w.maxDP100 = dp100;

                        // isModeBasic selects this mode's view in the window instead of
                        // isModeFlow.
                        w.isModeBasic = true;

                        // The skipped slot is cleared in the caller's list before the dialog
                        // opens.
                        a_params[tankindex].intValue = 0;

                        btest = (bool)w.ShowDialog();
                        if (btest)
                        {
                            // Runs only on confirmation and stores the medium in objectData under
                            // the kind read at the cursor.
                            for (int i = 2; i <= 4; i++)
                            {
                                int intKindOfMedium = a_params[index].intValue;
                                objectData.setMedium(intKindOfMedium, medium);
                            }
                        }
                    }
                    break;
                // Any other mode only shows an information message, and btest stays true, so the
                // check passes.
                default:
                    ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(
                   CStaticLanguage.rm.getString("STR_MSG_6"),
                   a_applicationInfo.applicationTitle,
                   ProviderMessageBoxButtons.MBBUTTON_OK,
                   ProviderMessageBoxIcon.MBICON_INFORMATION,
                   ProviderMessageBoxDefaultButton.MBDEFBUTTON_BUTTON1);
                    break;
            }

            // Returns the dialog result, or true for an unhandled mode, converted to
            // CSimpleActionResult.
            return (btest);
        }

        /// <summary>
        /// The operating modes that measure a filling level: standard, truck and stilling well.
        /// </summary>
        internal static bool isOperatingModeFillingLevel(TOperatingMode a_mode)
        {
            // A pure comparison: any other value, including one outside the defined enum members,
            // gives false.
            return a_mode == TOperatingMode.MODE_FILLING_LEVEL || a_mode == TOperatingMode.MODE_FILLING_LEVEL_TRUCK || a_mode == TOperatingMode.MODE_FILLING_LEVEL_STILLING_WELL;
        }
    }
}
