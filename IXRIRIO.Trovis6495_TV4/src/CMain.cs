namespace IXRIRIO.Trovis6495_TV4
{
    /// <summary>
    /// The numeric values must match the device's encoding. CRange casts a_data values straight to
    /// this type.
    /// </summary>
    enum TSignalType                                    //  check both !!! (with device and PC)
    {
        SIGNAL_TYPE_NONE = 0,
        SIGNAL_TYPE_4_20_mA = 1,
        SIGNAL_TYPE_0_20_mA = 2,
        SIGNAL_TYPE_0_10_V = 3,
        SIGNAL_TYPE_2_10_V = 4,
        SIGNAL_TYPE_VIA_INTERFACE = 5,
        SIGNAL_TYPE_PT100 = 6,
        SIGNAL_TYPE_PT1000 = 7,
        SIGNAL_TYPE_POTENTIOMETER_100 = 8,
        SIGNAL_TYPE_POTENTIOMETER_200 = 9,
        SIGNAL_TYPE_POTENTIOMETER_500 = 10,
        SIGNAL_TYPE_POTENTIOMETER_1000 = 11,
    };

    /// <summary>
    /// The numbers are stored setting values, so an existing member must not be renumbered.
    /// </summary>
    enum TSignalUnit
    {
        SIGNAL_UNIT_NONE = 0,
        SIGNAL_UNIT_C = 1,                          // Celsius
        SIGNAL_UNIT_F = 2,                          // Fahrenheit
        SIGNAL_UNIT_K = 3,                          // Kelvin
        SIGNAL_UNIT_bar = 4,                        // Bar
        SIGNAL_UNIT_mbar = 5,                       // 1/1000 Bar
        SIGNAL_UNIT_psi = 6,                        // Pound per square inch
        SIGNAL_UNIT_kPa = 7,                        // kilo-Pascal
        SIGNAL_UNIT_m3_h = 8,                       // Kubikmeter pro Stunde
        SIGNAL_UNIT_l_h = 9,                        // Liter pro Stunde
        SIGNAL_UNIT_ft3_h = 10,                     // KUbikfuß pro Stunde
        SIGNAL_UNIT_kg_h = 11,                      // Kilogramm pro Stunde
        SIGNAL_UNIT_t_h = 12,                       // Tonnen pro Stunde
        SIGNAL_UNIT_lb_h = 13,
        SIGNAL_UNIT_percent = 14,                   // Prozent
        SIGNAL_UNIT_mFS = 15,
        SIGNAL_UNIT_mmFS = 16,
        SIGNAL_UNIT_inH2O = 17,                     // Inch Wassersaeule
        SIGNAL_UNIT_percentRF = 18,                 // Prozent relative Feuchte
        SIGNAL_UNIT_kg_m3 = 19,                     // Kilogramm pro Kubikmeter
        SIGNAL_UNIT_pH = 20                         // pH
    };

    /// <summary>
    /// Values are cast from and stored as integers, so the numbering must stay fixed.
    /// </summary>
    enum TSignalMonitoring
    {
        SIGNAL_MONITORING_NONE = 0,
        SIGNAL_MONITORING_ON = 1,
        SIGNAL_MONITORING_DEFAULT = 2
    };

    /// <summary>
    /// The device's encodings that the range, edit and conversion functions share, and the rules
    /// that more than one of them asks: how many control loops an operating control runs, whether
    /// it is a ratio control, and which controllers an output's assignment serves.
    /// </summary>
    public class CMain
    {
        /// <summary>
        /// Operating control, as stored in the device. The numbers are those that CRange and CEdit
        /// test: 0 configures no loop, 1..4 are the controls with a process variable link
        /// (RangeLinkPV), 3 is the cascade (controller 1 takes an external setpoint without an input
        /// of its own, RangeSetPointExternal; it has output value 37, RangeOutputAssignment), and in
        /// 3 and 4 controller 2 has no output of its own (RangeControllerDisplay).
        /// </summary>
        public enum TOperatingControl
        {
        };

        /// <summary>
        /// Assignment of an analog output. The numbers are laid out by RangeOutputAssignment: 1 and
        /// 4..21 belong to controller 1, 2 and 22..36 to controller 2, 37..39 to both loops
        /// together, 40..46 are service values.
        /// </summary>
        public enum TOutputAssignement
        {
        };

        /// <summary>
        /// Output range of an analog output. Same encoding as the signal types of the inputs
        /// (TSignalType): 3 and 4 are the voltage ranges.
        /// </summary>
        public enum TRangeSOAM
        {
            VOLTAGE_0_10_V = 3,
            VOLTAGE_MINUS_10_0_1_V = 4,
        };

        /// <summary>
        /// Origin of a setpoint: 0 fixed, 1 manual, 2 via interface (CEdit.PostEditSetPointType).
        /// </summary>
        public enum TSetpointOrigin
        {
            ORIGIN_SP_VIA_INTERFACE = 2,
        };

        /// <summary>
        /// Function of a digital output, as offered by CRange.RangeDigitalausgangFunktion: 2 (only
        /// for a step output) and 7, 8 (each only when its condition holds).
        /// </summary>
        public enum TDOFunction
        {
            DO_SIGNAL_THREE_POINT_STEP = 2,
            DO_SIGNAL_ACC_PERMITTED = 7,
            DO_SIGNAL_DEC_PERMITTED = 8,
        };

        /// <summary>
        /// Signal of a digital output, in the numbering of the digital output functions
        /// (TDOFunction): 1 is the limit violation, one of the two functions that keep their
        /// dependent values (CEdit.PostEditDOFunction).
        /// </summary>
        public enum TDOSignal
        {
            DO_SIGNAL_LIMIT_VIOLATION = 1,
        };

        /// <summary>
        /// Assignment of digital output 5. DO5 and DO6 share one range (CRange.RangeAssignmentDO56),
        /// whose always offered values 1..4 are the three-point step outputs DO1..DO4 and 8, 9 the
        /// increase and decrease permissions; CEdit.PostEditDO6Function writes these values into DO6.
        /// </summary>
        public enum TOutputSignalDO5
        {
            DO_ASSIGN_3STEP_SO1_DO1 = 1,
            DO_ASSIGN_3STEP_SO2_DO3 = 3,
            DO_ASSIGN_ACC_PERMITTED = 8,
            DO_ASSIGN_DEC_PERMITTED = 9,
        };

        /// <summary>
        /// Assignment of digital output 6, in the numbering of TOutputSignalDO5.
        /// </summary>
        public enum TOutputSignalDO6
        {
            DO_ASSIGN_3STEP_SO1_DO2 = 2,
            DO_ASSIGN_3STEP_SO2_DO4 = 4,
        };

        /// <summary>
        /// Alarm enable. A digital or switching output in use sets it to not visible
        /// (CEdit.PostEditDigitalausgangOderSchaltausgang); 0 and 1 are off and on, as in
        /// TSignalMonitoring.
        /// </summary>
        public enum TEnableAlarm
        {
            ALARM_ENABLE_NOT_VISIBLE = 2,
        };

        /// <summary>
        /// Number of control loops that an operating control runs: none for 0 and unknown values,
        /// one for the single loop (1) and the ratio control (5), two for 2, for the cascade (3),
        /// for 4 and for the ratio control with a second loop (6).
        /// </summary>
        public static int getCountControlLoops(TOperatingControl a_operatingControl)
        {
            switch ((int)a_operatingControl)
            {
                case 1:
                case 5:
                    return 1;
                case 2:
                case 3:
                case 4:
                case 6:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The ratio controls are the operating controls after the four with a process variable
        /// link (CRange.RangeLinkPV): 5 and 6.
        /// </summary>
        public static bool isControlRatio(TOperatingControl a_operatingControl)
        {
            return ((int)a_operatingControl == 5) || ((int)a_operatingControl == 6);
        }

        /// <summary>
        /// The controllers an output with this assignment serves, as a mask: bit 0 controller 1,
        /// bit 1 controller 2, 3 both, 0 none (no assignment, unknown and service values).
        /// </summary>
        public static int getAOAssignedController(TOutputAssignement a_outputAssignment)
        {
            int l_assignment = (int)a_outputAssignment;

            if (l_assignment == 1 || (l_assignment >= 4 && l_assignment <= 21))
                return 0x01;
            if (l_assignment == 2 || (l_assignment >= 22 && l_assignment <= 36))
                return 0x02;
            if (l_assignment >= 37 && l_assignment <= 39)
                return 0x03;
            return 0;
        }
    }
}
