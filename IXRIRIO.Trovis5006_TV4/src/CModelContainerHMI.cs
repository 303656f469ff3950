namespace IXRIRIO.Trovis5006_TV4
{
    // Define container type (units and shape)
    enum TContainerType
    {
        /// <summary>
        /// Values from 0 upwards in declaration order; inserting a member in the middle shifts all
        /// following values.
        /// </summary>
        TYPE_STEHEND = 0,
        TYPE_LIEGEND,
        TYPE_SCHRAEG,
        TYPE_KUGEL,
        TYPE_FROMCHARACTERISTIC,
    }

    // Define container bottom (shape and orientation)
    enum TContainerBottom
    {
        BOTTOM_EBEN = 0,
        BOTTOM_KLOE = 1,
        BOTTOM_KORB = 2,
        BOTTOM_R_r = 3,
        BOTTOM_R = 4,
        BOTTOM_FLAT = BOTTOM_EBEN,
    }

    // Define container angle of measuring probe
    enum TContainerAngle
    {
        /// <summary>
        /// These members carry explicit values, so the value, not the order, is what gets stored
        /// and compared.
        /// </summary>
        ANGLE_STEHEND = 90,
        ANGLE_LIEGEND = 0,
        ANGLE_KUGEL = -1,
        ANGLE_FROMCHARACTERISTIC = 100,
    }

    // Define rate which is constant in this calculation
    enum TContainerConstant
    {
        /// <summary>
        /// Marks which of the three sizes is held fixed while the others are derived.
        /// </summary>
        D_LOCKED = 0,
        L_LOCKED = 1,
        V_LOCKED = 2,
    }

    // Define min/max limit
    public enum TMinMaxLimit
    {
        MIN_MAX_LIMIT_MIN = 0,
        MIN_MAX_LIMIT_MAX = 1,
    }

    // Define Hmax/Vmax input
    enum TContainerReferenceVolumeRate
    {
        VOLUME_RATE_MCN = 0,
        VOLUME_RATE_SCN = 1,
    }

    // Define Medium input
    enum TMediumInput
    {
        INPUT_VORGABE = 0,
        INPUT_BERECHN = 1,
    }

    // Define Medium unit
    enum TMediumUnit
    {
        UNIT_percent = 0,
        UNIT_kg,
        UNIT_Cubic_m,
        UNIT_L,
        UNIT_Cubic_ft,
        UNIT_lbs,
        UNIT_percent_min,
        UNIT_kg_min,
        UNIT_Cubic_m_min,
        UNIT_L_min,
        UNIT_Cubic_ft_min,
        UNIT_lbs_min,
        UNIT_BAR_GR,
    }

    // Define flow rate unit: per hour, then per minute
    enum TMediumNUnits
    {
        NUNIT_N_M3_H = 0,
        NUNIT_N_M3_MIN = 1,
    }

    // Define fixed operating mode
    enum TOperatingMode
    {
        MODE_FILLING_LEVEL = 0,
        MODE_FLOW_RATE = 1,
        MODE_FLOW_RATE_COUNTER = 2,
        MODE_PRESSURE_DIFF = 3,
        MODE_FILLING_LEVEL_TRUCK = 4,
        MODE_FILLING_LEVEL_STILLING_WELL = 5,
        MODE_INTERFACE_MEASUREMENT_DELTA = 6,
        MODE_INTERFACE_MEASUREMENT_ABSOLUTE = 7,
        // the standard filling level, as the first versions name it
        MODE_NONE = MODE_FILLING_LEVEL,
        /// <summary>
        /// Set apart from the running modes 0 to 4 by its explicit value of 170.
        /// </summary>
        MODE_INITIALIZE = 170,
    }

    // Define file data (register) type
    enum TSetDataType
    {
        /// <summary>
        /// Implicit values from 0 in declaration order; the order must stay fixed where these
        /// values are stored or exchanged.
        /// </summary>
        SET_TYPE = 0,
        SET_BOTTOM,
        SET_DIAMETER,
        SET_LENGTH,
        SET_V16,
        SET_HMAX,
        SET_VMAX,
        SET_ANGLE,
        SET_REFERENCE,
        SET_RATE,
        SET_RADIUSR,
        SET_RADIUSr,
        SET_UPLOAD,
        SET_DATAINPUT,
        SET_HS,
        SET_CHARACTERISTIC,
        SET_WEIGHT,
    }
}
