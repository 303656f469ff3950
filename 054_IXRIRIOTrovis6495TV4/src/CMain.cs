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
}
