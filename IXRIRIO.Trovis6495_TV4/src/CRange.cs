/*
 * Works out, from the current values of other parameters, which values a parameter may take, and
 * returns them as a string of single numbers separated by semicolons and spans written "a..b".
 * Each method reads a_data by position, so the order in which the caller fills that list is part
 * of its contract. Many choices rest on CMain's getCountControlLoops, isControlRatio and
 * getAOAssignedController, and a few also read the database version or user level through a_info.
 * The methods are static and share no state; each builds a fresh string.
 */
using IXRIRIO.CoreObjects;
using System.Collections.Generic;
using static IXRIRIO.Trovis6495_TV4.CMain;

namespace IXRIRIO.Trovis6495_TV4
{
    public class CRange
    {
        /// <summary>
        /// a_data[0] is the input's signal type. The resistance thermometers (PT100, PT1000) get
        /// "1..2", which in TSignalUnit are Celsius and Fahrenheit, so Kelvin is not offered. The
        /// current, voltage, interface and potentiometer types get an empty string, and none or an
        /// unknown value gets "0..0".
        /// </summary>
        public static string RangeInputUnit(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            TSignalType l_signalType = (TSignalType)(a_data[0].intValue);
            string l_range = "";

            switch (l_signalType)
            {
                case TSignalType.SIGNAL_TYPE_4_20_mA:
                case TSignalType.SIGNAL_TYPE_0_20_mA:
                case TSignalType.SIGNAL_TYPE_0_10_V:
                case TSignalType.SIGNAL_TYPE_2_10_V:
                case TSignalType.SIGNAL_TYPE_VIA_INTERFACE:
                case TSignalType.SIGNAL_TYPE_POTENTIOMETER_100:
                case TSignalType.SIGNAL_TYPE_POTENTIOMETER_200:
                case TSignalType.SIGNAL_TYPE_POTENTIOMETER_500:
                case TSignalType.SIGNAL_TYPE_POTENTIOMETER_1000:
                    l_range = "";
                    break;
                case TSignalType.SIGNAL_TYPE_PT100:
                case TSignalType.SIGNAL_TYPE_PT1000:
                    l_range = "1..2";
                    break;
                case TSignalType.SIGNAL_TYPE_NONE:
                default:
                    l_range = "0..0";
                    break;
            }

            return l_range;
        }

        /// <summary>
        /// a_data[0] is a controller mask and a_data[1..5] are the five output assignments. Value i
        /// is offered when every bit of the mask is also set in the mask of output i. For example,
        /// with a_data[0] = 1, an output assigned 22 (mask 2) fails because 1 &amp; 2 = 0, while
        /// one assigned 37 (mask 3) passes because 1 &amp; 3 = 1. A mask of 0 passes every output.
        /// 0 and 6 are always offered.
        /// </summary>
        public static string RangeInputManual(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            string l_range = "0";

            for (int l_i = 1; l_i <= 5; l_i++)
            {
                if ((a_data[0].intValue & getAOAssignedController((TOutputAssignement)(a_data[l_i].intValue))) == a_data[0].intValue)
                {
                    l_range += ";" + l_i;
                }
            }

            l_range += ";6";

            return l_range;
        }

        public static string RangeRestartCondition(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            string l_range = "0";

            for (int l_i = 1; l_i <= 15; l_i++)
            {
                // Maps the fifteen values onto the five outputs in turn, so that each output
                // stands behind three values: i = 7 gives j = 2, and i = 15 gives j = 5.
                int j = 1 + (l_i - 1) % 5;

                if ((a_data[0].intValue & getAOAssignedController((TOutputAssignement)(a_data[j].intValue))) == a_data[0].intValue)
                {
                    l_range += ";" + l_i;
                }
            }

            return l_range;
        }

        /// <summary>
        /// Starts from 0..4, which is always offered, and appends further values according to
        /// a_data[0] (the operating control) and the other entries. 8 and 9 are added
        /// unconditionally, 7 only for operating control 3, and 12 to 15 only when that control
        /// runs two loops.
        /// </summary>
        public static string RangeAssignmentDO56(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            string l_range = "0..4";

            if ((a_data[1].intValue > 0) ||
                (a_data[2].intValue > 0) ||
                (a_data[3].intValue > 0) ||
                (a_data[4].intValue > 0))
            {
                l_range += ";5";
            }

            // a_data[14] counts only from database version 120 on; with an older version a nonzero
            // index 14 on its own does not add 6.
            if ((a_data[1].intValue > 0) ||
                (a_data[2].intValue > 0) ||
                (a_data[3].intValue > 0) ||
                (a_data[4].intValue > 0) ||
                (a_data[12].intValue > 0) ||
                (a_data[13].intValue > 0) ||
                (a_info.getDatabase().versionTable.currentVersionNr >= 120 && a_data[14].intValue > 0))
            {
                l_range += ";6";
            }

            if (a_data[0].intValue == 3)
            {
                l_range += ";7";
            }

            l_range += ";8";
            l_range += ";9";

            if (a_data[5].intValue == 1)
            {
                l_range += ";10";
            }

            if (a_data[6].intValue > 0)
            {
                l_range += ";11";
            }

            if (getCountControlLoops((TOperatingControl)(a_data[0].intValue)) > 1)
            {
                l_range += ";12";
                l_range += ";13";

                if (a_data[7].intValue > 0)
                {
                    l_range += ";14";
                }

                if (a_data[8].intValue > 0)
                {
                    l_range += ";15";
                }
            }

            // 16 and 17 are offered when index 9 or 10 holds 1, 2, 5 or 6; 18 is offered when
            // index 11 holds 3 or 4.
            if (a_data[9].intValue == 1 ||
                a_data[9].intValue == 2 ||
                a_data[9].intValue == 5 ||
                a_data[9].intValue == 6)
            {
                l_range += ";16";
            }

            if (a_data[10].intValue == 1 ||
                a_data[10].intValue == 2 ||
                a_data[10].intValue == 5 ||
                a_data[10].intValue == 6)
            {
                l_range += ";17";
            }

            if (a_data[11].intValue == 3 ||
                a_data[11].intValue == 4)
            {
                l_range += ";18";
            }

            return l_range;
        }

        /// <summary>
        /// a_data[0] is the operating control: the ratio controls (5, 6) get one more value here,
        /// 0..4 instead of 0..3.
        /// </summary>
        public static string RangeControllerDisplayLine1(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            string l_range = "0..";

            if (isControlRatio((TOperatingControl)(a_data[0].intValue)))
                l_range += "4";
            else
                l_range += "3";

            return l_range;
        }

        public static string RangeControllerDisplayLine3(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            string l_range = "0..";

            if (isControlRatio((TOperatingControl)(a_data[0].intValue)))
                l_range += "3";
            else
                l_range += "2";

            return l_range;
        }

        /// <summary>
        /// a_data[0] is the controller (1 or 2) whose mask is compared with the output assignments,
        /// and a_data[1] is the operating control. 0, 13, 30, 33, 34, 36 and 38 to 41 are always
        /// offered; 9 and 21 are never produced.
        /// </summary>
        public static string RangeControllerDisplay(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            string l_range = "0";
            int l_assignedControllerInput = int.MinValue;

            // Controller 1 always gets 1; controller 2 gets it only when the operating control is
            // neither 3 nor 4.
            if (a_data[0].intValue == 1 ||
                (a_data[0].intValue == 2 &&
                 a_data[1].intValue != 3 &&
                 a_data[1].intValue != 4))
                l_range += ";1";

            // Values 2 to 6 stand for the outputs at a_data[7..11]. Each is offered when that
            // output is assigned and its mask is 0, equals this controller, or is 3 for both. For
            // example, controller 2 with an output assigned 10 (mask 1) loses that value, but with
            // 40 (mask 0) keeps it.
            l_assignedControllerInput = getAOAssignedController((TOutputAssignement)(a_data[7].intValue));
            if (a_data[7].intValue != 0 &&
                (l_assignedControllerInput == 0 || l_assignedControllerInput == a_data[0].intValue ||
                 l_assignedControllerInput == 3))
                l_range += ";2";

            l_assignedControllerInput = getAOAssignedController((TOutputAssignement)(a_data[8].intValue));
            if (a_data[8].intValue != 0 &&
                (l_assignedControllerInput == 0 || l_assignedControllerInput == a_data[0].intValue ||
                 l_assignedControllerInput == 3))
                l_range += ";3";

            l_assignedControllerInput = getAOAssignedController((TOutputAssignement)(a_data[9].intValue));
            if (a_data[9].intValue != 0 &&
                (l_assignedControllerInput == 0 || l_assignedControllerInput == a_data[0].intValue ||
                 l_assignedControllerInput == 3))
                l_range += ";4";

            l_assignedControllerInput = getAOAssignedController((TOutputAssignement)(a_data[10].intValue));
            if (a_data[10].intValue != 0 &&
                (l_assignedControllerInput == 0 || l_assignedControllerInput == a_data[0].intValue ||
                 l_assignedControllerInput == 3))
                l_range += ";5";

            l_assignedControllerInput = getAOAssignedController((TOutputAssignement)(a_data[11].intValue));
            if (a_data[11].intValue != 0 &&
                (l_assignedControllerInput == 0 || l_assignedControllerInput == a_data[0].intValue ||
                 l_assignedControllerInput == 3))
                l_range += ";6";

            if (a_data[0].intValue == 1)
                l_range += ";7";

            if (a_data[0].intValue == 2)
                l_range += ";8";

            // Operating control 3 unlocks both 10 and 31.
            if (a_data[1].intValue == 3)
                l_range += ";10";

            if (a_data[2].intValue > 0)
                l_range += ";11;12";

            l_range += ";13";

            // 14 needs both a nonzero index 2 and a ratio control; 11 and 12 need only the former.
            if (a_data[2].intValue > 0 && isControlRatio((TOperatingControl)(a_data[1].intValue)))
                l_range += ";14";

            if (a_data[3].intValue > 0)
                l_range += ";15;16";

            if (a_data[4].intValue > 0)
                l_range += ";17;18";

            if (a_data[5].intValue > 0)
                l_range += ";19;20";

            if (a_data[6].intValue > 0)
                l_range += ";22;23";

            // 24 is offered when either index 18 or 19 is set, 25 only for index 19.
            if ((a_data[18].intValue > 0) ||
                (a_data[19].intValue > 0))
                l_range += ";24";

            if (a_data[19].intValue > 0)
                l_range += ";25";

            // a_data[20] acts as a count: each step up to 4 unlocks one more value from 26 on, so
            // a value of 3 yields 26, 27 and 28. 32 is added only when it is exactly 2.
            if (a_data[20].intValue > 0)
                l_range += ";26";

            if (a_data[20].intValue > 1)
                l_range += ";27";

            if (a_data[20].intValue > 2)
                l_range += ";28";

            if (a_data[20].intValue > 3)
                l_range += ";29";

            l_range += ";30";

            if (a_data[1].intValue == 3)
                l_range += ";31";

            if (a_data[20].intValue == 2)
                l_range += ";32";

            l_range += ";33";

            l_range += ";34";

            if (isControlRatio((TOperatingControl)(a_data[1].intValue)))
                l_range += ";35";

            l_range += ";36";

            // 37 is offered when any of the entries at indexes 12 to 15 is nonzero.
            if (a_data[12].intValue > 0 ||
                a_data[13].intValue > 0 ||
                a_data[14].intValue > 0 ||
                a_data[15].intValue > 0)
                l_range += ";37";

            l_range += ";38";

            l_range += ";39";

            l_range += ";40;41";

            return l_range;
        }

        /// <summary>
        /// 1, 5 and 6 get 1..5; 37 to 39, the assignments that getAOAssignedController gives to
        /// both controllers, get only 6; all other values get 1..4.
        /// </summary>
        public static string RangeControllerDisplayRepresentation(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            string l_range = "";
            switch (a_data[0].intValue)
            {
                case 1:
                case 5:
                case 6:
                    l_range = "1..5";
                    break;
                case 37:
                case 38:
                case 39:
                    l_range = "6";
                    break;
                default:
                    l_range = "1..4";
                    break;
            }
            return l_range;
        }

        /// <summary>
        /// 0 and 2 are always offered. 1 is dropped only when the pair (a_data[1] = 3, a_data[0] =
        /// 1) does not hold and a_data[2] is 0, giving "0;2" instead of "0..2".
        /// </summary>
        public static string RangeSetPointExternal(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            string l_range = "0";

            if (a_data[1].intValue == 3 &&
                a_data[0].intValue == 1)
                l_range += "..2";
            else
            {
                if (a_data[2].intValue == 0)
                    l_range += ";2";
                else
                    l_range += "..2";
            }

            return l_range;
        }

        /// <summary>
        /// Outside operating controls 1 to 4 only 0 is returned. An input counts as assigned when
        /// its assignment lies in 1..4. For example, oc = 1, oi1a = 2, oi2a = 5, oi1 = 0, oi2 = 1
        /// gives "0;1..7;8..11". 16..18 needs both inputs assigned, and 19..21 needs all three.
        /// </summary>
        public static string RangeLinkPV(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            int i = 0;
            int oc = a_data[i++].intValue;          // operating control

            int oi1a = a_data[i++].intValue;        // analog input one assigned to
            int oi2a = a_data[i++].intValue;        // "            "            two
            int oi3a = a_data[i++].intValue;        // "            "            three

            int oi1 = a_data[i++].intValue;         // analog input one
            int oi2 = a_data[i++].intValue;         // "            two

            bool oi1e = ((oi1a >= 1) && (oi1a <= 4));
            bool oi2e = ((oi2a >= 1) && (oi2a <= 4));
            bool oi3e = ((oi3a >= 1) && (oi3a <= 4));

            string l_range = "0";

            if (oc >= 1 &&
                oc <= 4)
            {
                if ((oi1 == 1) ||
                    (oi2 == 1))
                    l_range += ";1..7";
                if (oi1e)
                    l_range += ";8..11";
                if (oi2e)
                    l_range += ";12..15";
                if (oi1e && oi2e)
                    l_range += ";16..18";
                if (oi1e && oi2e && oi3e)
                    l_range += ";19..21";
            }

            return l_range;
        }

        /// <summary>
        /// a_data[0] is the operating control and a_data[1..7] are seven values for the first
        /// output block. Only with two loops are seven more read, at indexes 8 to 14, so a_data
        /// must be that long only in that case. 1, 4, 7 and 17..19 are always offered for the first
        /// block.
        /// </summary>
        public static string RangeOutputAssignment(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            int l_index = 0;
            int l_operatingControl = a_data[l_index].intValue;
            l_index++;
            string l_range = "0";

            // AO1 Handling
            l_range += ";1";
            if (getCountControlLoops((TOperatingControl)l_operatingControl) == 2)
                l_range += ";2";
            l_range += ";4";

            int l_firstAInput = a_data[l_index].intValue;
            l_index++;
            int l_secondAInput = a_data[l_index].intValue;
            l_index++;
            int l_thirdAInput = a_data[l_index].intValue;
            l_index++;
            int l_fourthAInput = a_data[l_index].intValue;
            l_index++;
            int l_fifthAInput = a_data[l_index].intValue;
            l_index++;
            int l_sixthAInput = a_data[l_index].intValue;
            l_index++;
            int l_seventhAInput = a_data[l_index].intValue;
            l_index++;

            if (l_firstAInput > 0)
                l_range += ";5;6";
            l_range += ";7";
            if (l_secondAInput > 0)
                l_range += ";8;9";
            if (l_thirdAInput > 0)
                l_range += ";10;11";
            if (l_fourthAInput > 0)
                l_range += ";12;13";
            if (l_fifthAInput > 0)
                l_range += ";14";
            if ((l_sixthAInput > 0) ||
                (l_seventhAInput > 0))
                l_range += ";15";
            if (l_seventhAInput > 0)
                l_range += ";16";
            l_range += ";17..19";
            // The ratio controls add 20 and 21, which map to controller 1 in
            // getAOAssignedController.
            if (isControlRatio((TOperatingControl)l_operatingControl))
                l_range += ";20;21";

            // AO2 Handling
            if (getCountControlLoops((TOperatingControl)l_operatingControl) == 2)
            {
                int l_firstAInput_ao2 = a_data[l_index].intValue;
                l_index++;
                int l_secondAInput_ao2 = a_data[l_index].intValue;
                l_index++;
                int l_thirdAInput_ao2 = a_data[l_index].intValue;
                l_index++;
                int l_fourthAInput_ao2 = a_data[l_index].intValue;
                l_index++;
                int l_fifthAInput_ao2 = a_data[l_index].intValue;
                l_index++;
                int l_sixthAInput_ao2 = a_data[l_index].intValue;
                l_index++;
                int l_seventhAInput_ao2 = a_data[l_index].intValue;
                l_index++;

                if (l_firstAInput_ao2 > 0)
                    l_range += ";22;23";
                l_range += ";24";
                if (l_secondAInput_ao2 > 0)
                    l_range += ";25;26";
                if (l_thirdAInput_ao2 > 0)
                    l_range += ";27;28";
                if (l_fourthAInput_ao2 > 0)
                    l_range += ";29;30";
                if (l_fifthAInput_ao2 > 0)
                    l_range += ";31";
                if ((l_sixthAInput_ao2 > 0) ||
                    (l_seventhAInput_ao2 > 0))
                    l_range += ";32";
                if (l_seventhAInput_ao2 > 0)
                    l_range += ";33";
                l_range += ";34..36";
            }

            // Other settings
            if (l_operatingControl == 3)
                l_range += ";37";

            if (getCountControlLoops((TOperatingControl)l_operatingControl) == 2)
                l_range += ";38;39";

            // The service values 40 to 46 are offered only at user level 2.
            if (a_info.getDatabase().userLevel == 2)
                l_range += ";40..46";

            return l_range;
        }


        /// <summary>
        /// a_data[1] is the current choice, and it is left out of the offered values except for 0.
        /// With one loop and choice 1 the result is "0;2"; with two loops and choice 3 it is
        /// "0..2;4". With no loop, only 0 is offered.
        /// </summary>
        public static string RangeGeneralDisplay(System.Collections.Generic.IList<IXRIRIO.CoreObjects.ITreeItem> a_data, IXRIRIO.CoreObjects.IApplicationInfo a_info)
        {
            string l_range = "0";
            int l_generalDisplayChoice = a_data[1].intValue;

            switch (getCountControlLoops((TOperatingControl)a_data[0].intValue))
            {
                case 1:
                    l_range = "0;1;2";
                    if (l_generalDisplayChoice == 1)
                        l_range = "0;2";
                    if (l_generalDisplayChoice == 2)
                        l_range = "0;1";
                    break;
                case 2:
                    l_range = "0..4";
                    if (l_generalDisplayChoice == 1)
                        l_range = "0;2..4";
                    if (l_generalDisplayChoice == 2)
                        l_range = "0;1;3;4";
                    if (l_generalDisplayChoice == 3)
                        l_range = "0..2;4";
                    if (l_generalDisplayChoice == 4)
                        l_range = "0..3";
                    break;
                default:
                    l_range = "0";
                    break;
            }

            return l_range;
        }

        /// <summary>
        /// 0, 1 and 3..6 are always offered. 2 is added when a_data[0] lies in 3..6, 7 when
        /// a_data[1] exceeds 4, and 8 when a_data[2] exceeds 4; the trailing separator in the start
        /// string joins whichever comes next.
        /// </summary>
        public static string RangeDigitalausgangFunktion(IList<ITreeItem> a_Data, IApplicationInfo a_Info)
        {
            string l_Range = "0;1;";
            if (a_Data[0].intValue > 2 && a_Data[0].intValue < 7)
                l_Range += "2;";
            l_Range += "3..6";
            if (a_Data[1].intValue > 4)
                l_Range += ";7";
            if (a_Data[2].intValue > 4)
                l_Range += ";8";
            return l_Range;
        }

        /// <summary>
        /// a_data[16] selects limit 1 or limit 2; any other value returns only 0. Each limit reads
        /// its own five flags (indexes 1..5 or 6..10) and maps them onto values 1..5 through
        /// OFFSET, so for limit 2 a set index 8 yields 3. The analog index is also the first flag
        /// index, so a set a_data[1] under limit 1 yields both 1 and 6.
        /// </summary>
        public static string RangeDigitalausgangSignal(IList<ITreeItem> a_Data, IApplicationInfo a_Info)
        {
            string l_Range = "0";
            int lowerBorder = 1;                                            //  default: Signal Limit 1
            int upperBorder = 6;                                            //  default: Signal Limit 1
            int OFFSET = 0;                                                 //  default: Signal Limit 1
            int analogOffset = 1;                                           //  default: Signal Limit 1
            int lowerTargetOffset = 2;                                      //  default: Signal Limit 1
            int upperTargetOffset = 3;                                      //  default: Signal Limit 1
            switch (a_Data[16].intValue)
            {
                case 1:                                                     //  limit 1 assignment
                    break;
                case 2:                                                     //  limit 2 assignment
                    lowerBorder = 6;                                        //  ai1 OR
                    upperBorder = 11;                                       //  ai5 = limit 2
                    OFFSET = -5;
                    analogOffset = 6;                                       // index 6 = analog value OR
                    lowerTargetOffset = 7;                                  // index 7 = lower target OR
                    upperTargetOffset = 8;                                  // index 8 = upper target
                    break;
                default:
                    return l_Range;
            }
            for (int i = lowerBorder; i < upperBorder; i++)
            {
                if (a_Data[i].intValue > 0)
                    l_Range += ";" + (i + OFFSET);
            }
            if (a_Data[analogOffset].intValue > 0)
                l_Range += ";6";
            if (a_Data[analogOffset].intValue > 0 &&
                a_Data[lowerTargetOffset].intValue > 0)
                l_Range += ";7";
            if (a_Data[analogOffset].intValue > 0 &&
                a_Data[upperTargetOffset].intValue > 0)
                l_Range += ";8";
            // 9 needs both targets and, unlike 7 and 8, not the analog value.
            if (a_Data[lowerTargetOffset].intValue > 0 &&
                a_Data[upperTargetOffset].intValue > 0)
                l_Range += ";9";
            l_Range += ";10;11";
            // Indexes 11 to 15 are shared by both limits and yield 12 to 16.
            for (int i = 11; i < 16; i++)
            {
                if (a_Data[i].intValue > 0)
                    l_Range += ";" + (i + 1);
            }
            if (a_Data[16].intValue == 1 &&
                (a_Data[0].intValue == 2 ||
                a_Data[0].intValue == 6))
                l_Range += ";17";
            // Since other selections have already returned, this holds whenever a_data[0] exceeds
            // 2.
            if (a_Data[0].intValue > 2 &&
                (a_Data[16].intValue == 1 ||
                a_Data[16].intValue == 2))
                l_Range += ";18";
            return l_Range;
        }
    }
}
