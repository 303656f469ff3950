/*
 * Converts between the layout of user database files at version 2.0 and above and the in-memory
 * medium and tank records. loadMediumInfo and loadTankInfo read the "Gas" and "Tank" tables of a
 * data set. Each looks up column positions by name once, then lazily yields one record per row;
 * cells for the optional columns that are empty or unparsable become null or a fixed enum value.
 * The save methods build fresh tables through the createEmpty factories, add one string row per
 * record, and then attach the table to the target data set. saveMainTable writes the "_Main" table
 * whose "SupportedDevices" and "FileVersion" rows CUserDatabaseFile.determineUserDatabaseVersion
 * reads back to choose a layout.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.Common;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase
{
    /// <summary>
    /// Holds only constants and static methods, so no state survives between calls; the load and
    /// save methods agree only through the shared column-name constants.
    /// </summary>
    internal class CUserDatabaseContentLoaderForMedia7
    {
        #region fields

        /// <summary>
        /// Boundary between layouts: CUserDatabaseFile.determineUserDatabaseType treats any version
        /// below this as Media6, and saveMainTable never writes a version lower than this.
        /// </summary>
        internal const String MEDIA7_DEFAULT_VERSION = "2.0";

        /// <summary>
        /// Value in the ID column of the main-table row whose Value column holds the file version.
        /// </summary>
        internal const String MAIN_TABLE__FILE_VERSION_NAME = "FileVersion";
        internal const String MAIN_TABLE__ID_COLUMN_NAME = "ID";
        /// <summary>
        /// Name of the table that both saveMainTable and
        /// CUserDatabaseFile.determineUserDatabaseVersion use, so the two must stay in step.
        /// </summary>
        internal const String MAIN_TABLE_NAME = "_Main";
        /// <summary>
        /// Used twice: as a column name in both the Gas and Tank tables, and as the value the
        /// SupportedDevices row must hold exactly for a file to be recognised.
        /// </summary>
        internal const String SUPPORTED_DEVICE_MEDIA_NAME = "Media";
        /// <summary>
        /// ID-column value of the main-table row that marks which devices the file supports.
        /// </summary>
        internal const String MAIN_TABLE__SUPPORTED_DEVICES_NAME = "SupportedDevices";
        internal const String MAIN_TABLE__VALUE_COLUMN_NAME = "Value";

        internal const Double LENGTH_HEIGHT_OF_MEASURING_LINE_DEFAULT_VALUE = 0.0;
        internal const Int32 OWN_WEIGHT_DEFAULT_VALUE = 15000;
        internal const Int32 PERMISSIBLE_TOTAL_WEIGHT_DEFAULT_VALUE = 40000;
        internal const Boolean IS_TRANSPORT_VEHICLE_DEFAULT_VALUE = false;

        /* getColumnIndex function does not exist C#. Therefore the hint for corrections were applied manually ( Table 1.0 --> Table 2.0). */
        internal const String GAS_TABLE__DENSITY_CALCULATION_COLUMN_NAME = "Dichteberechnung";
        /// <summary>
        /// The loaders read these gas columns, and the tank columns below, as optional. An empty
        /// cell yields null or a default enum value instead of stopping the load, so files without
        /// values in these columns still load.
        /// </summary>
        internal const String GAS_TABLE__MEDIUM_FOR_DENSITY_CORRECTION_COLUMN_NAME = "MediumDichtekorrektur";
        internal const String GAS_TABLE__OPERATING_FILLING_LIMIT_COLUMN_NAME = "Betriebsfüllgrenze";
        internal const String GAS_TABLE__SHRINK_FACTOR_COLUMN_NAME = "Schrumpffaktor";

        /// <summary>
        /// The file-header text of each tank column; loadTankInfo finds cells by exactly these
        /// names, so renaming one stops existing files from mapping that column.
        /// </summary>
        internal const String TANK_TABLE__LENGTH_HEIGHT_OF_MEASURING_LINE_COLUMN_NAME = "LaengeMessleitung";
        internal const String TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_COLUMN_NAME = "LageMinusleitung";
        internal const String TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_FACTOR_X_COLUMN_NAME = "LageMinusleitungFaktorX";
        internal const String TANK_TABLE__OWN_WEIGHT_COLUMN_NAME = "Eigengewicht";
        internal const String TANK_TABLE__PERMISSIBLE_TOTAL_WEIGHT_COLUMN_NAME = "Zul_Gesamtgewicht";
        internal const String TANK_TABLE__TOTAL_VOLUME_COLUMN_NAME = "Gesamtvolumen";
        internal const String TANK_TABLE__TRANSPORT_VEHICLE_COLUMN_NAME = "Transportfahrzeug";
        internal const String TANK_TABLE__VOLUME_AT_20_MA_COLUMN_NAME = "VolumenBei20mA";

        #endregion fields

        #region methods

        /// <summary>
        /// The order of the addColumn calls fixes the column positions in the written file;
        /// saveMediumInfo and loadMediumInfo look positions up by name, so reordering changes only
        /// the layout, not the mapping.
        /// </summary>
        internal static CTurboDataTable createEmptyMedia7GasTurboDataTable()
        {
            CTurboDataTable emptyGasTable = new("Gas");
            emptyGasTable.addColumn("Hersteller");
            emptyGasTable.addColumn("Gas");
            emptyGasTable.addColumn("Druck");
            emptyGasTable.addColumn("DichteGN");
            emptyGasTable.addColumn("DichteFL");
            emptyGasTable.addColumn("DichteGB");
            emptyGasTable.addColumn("DichteGL");
            emptyGasTable.addColumn("Mischdichte");
            emptyGasTable.addColumn(SUPPORTED_DEVICE_MEDIA_NAME);

            emptyGasTable.addColumn(GAS_TABLE__DENSITY_CALCULATION_COLUMN_NAME);
            emptyGasTable.addColumn(GAS_TABLE__MEDIUM_FOR_DENSITY_CORRECTION_COLUMN_NAME);
            emptyGasTable.addColumn(GAS_TABLE__OPERATING_FILLING_LIMIT_COLUMN_NAME);
            emptyGasTable.addColumn(GAS_TABLE__SHRINK_FACTOR_COLUMN_NAME);

            return emptyGasTable;
        }

        /// <summary>
        /// Builds the 17-column tank table that saveTankInfo fills; the row array there is sized to
        /// match this column count.
        /// </summary>
        internal static CTurboDataTable createEmptyMedia7TankTurboDataTable()
        {
            CTurboDataTable emptyTankTable = new("Tank");
            emptyTankTable.addColumn("Kennzeichen");
            emptyTankTable.addColumn(SUPPORTED_DEVICE_MEDIA_NAME);
            emptyTankTable.addColumn("Durchmesser");
            emptyTankTable.addColumn("Laenge");
            emptyTankTable.addColumn("Winkel");
            emptyTankTable.addColumn("Bodenform");
            emptyTankTable.addColumn("Radius_R");
            emptyTankTable.addColumn("Radius_rho");
            emptyTankTable.addColumn("Zul_Fuellgrad(%)");

            emptyTankTable.addColumn(TANK_TABLE__TOTAL_VOLUME_COLUMN_NAME);
            emptyTankTable.addColumn(TANK_TABLE__VOLUME_AT_20_MA_COLUMN_NAME);
            emptyTankTable.addColumn(TANK_TABLE__TRANSPORT_VEHICLE_COLUMN_NAME);
            emptyTankTable.addColumn(TANK_TABLE__PERMISSIBLE_TOTAL_WEIGHT_COLUMN_NAME);
            emptyTankTable.addColumn(TANK_TABLE__OWN_WEIGHT_COLUMN_NAME);
            emptyTankTable.addColumn(TANK_TABLE__LENGTH_HEIGHT_OF_MEASURING_LINE_COLUMN_NAME);
            emptyTankTable.addColumn(TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_COLUMN_NAME);
            emptyTankTable.addColumn(TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_FACTOR_X_COLUMN_NAME);

            return emptyTankTable;
        }

        /// <summary>
        /// This is an iterator, so nothing is read until the caller enumerates it. A row whose
        /// required numeric cell is empty or not a number throws during enumeration, after the
        /// earlier rows have already been yielded.
        /// </summary>
        internal static IEnumerable<CUserDatabaseMediumInfo> loadMediumInfo(CTurboDataSet a_turboDataSet)
        {
            CTurboDataTable gasTable = a_turboDataSet.getTable("Gas");
            // A table without rows ends the enumeration at once, before any column index is looked
            // up.
            if (gasTable.rowCount == 0)
            {
                yield break;
            }
            // Looking indexes up by name means the column order in the stored file does not
            // matter, only the header text.
            int containerDensityColumnIndex = gasTable.indexOfColumn("DichteGB");
            int fluidDensityColumnIndex = gasTable.indexOfColumn("DichteFL");
            int gasColumnIndex = gasTable.indexOfColumn("Gas");
            int mediaIdColumnIndex = gasTable.indexOfColumn(SUPPORTED_DEVICE_MEDIA_NAME);
            int manufacturerColumnIndex = gasTable.indexOfColumn("Hersteller");
            int measuringLineDensityColumnIndex = gasTable.indexOfColumn("DichteGL");
            int mixedDensityColumnIndex = gasTable.indexOfColumn("Mischdichte");
            int operatingPressureColumnIndex = gasTable.indexOfColumn("Druck");
            int standardGasDensityColumnIndex = gasTable.indexOfColumn("DichteGN");

            int densityCalculationColumnIndex = gasTable.indexOfColumn(GAS_TABLE__DENSITY_CALCULATION_COLUMN_NAME);
            int mediumForDensityCorrectionColumnIndex = gasTable.indexOfColumn(GAS_TABLE__MEDIUM_FOR_DENSITY_CORRECTION_COLUMN_NAME);
            int operatingFillingLimitColumnIndex = gasTable.indexOfColumn(GAS_TABLE__OPERATING_FILLING_LIMIT_COLUMN_NAME);
            int shrinkFactorColumnIndex = gasTable.indexOfColumn(GAS_TABLE__SHRINK_FACTOR_COLUMN_NAME);

            for (Int32 i = 0; i < gasTable.rowCount; i++)
            {
                String[] currentRow = gasTable.getRow(i);
                // convertStringToDouble accepts either decimal separator, so "1,25" and "1.25"
                // both give 1.25.
                Double currentContainerDensity = CUserDatabaseFile.convertStringToDouble(currentRow[containerDensityColumnIndex]);
                Double currentFluidDensity = CUserDatabaseFile.convertStringToDouble(currentRow[fluidDensityColumnIndex]);
                String currentGas = currentRow[gasColumnIndex];
                String currentMediaId = currentRow[mediaIdColumnIndex];
                String currentManufacturer = currentRow[manufacturerColumnIndex];
                Double currentMeasuringLineDensity = CUserDatabaseFile.convertStringToDouble(currentRow[measuringLineDensityColumnIndex]);
                Double currentMixedDensity = CUserDatabaseFile.convertStringToDouble(currentRow[mixedDensityColumnIndex]);
                Double currentOperatingPressure = CUserDatabaseFile.convertStringToDouble(currentRow[operatingPressureColumnIndex]);
                Double currentStandardGasDensity = CUserDatabaseFile.convertStringToDouble(currentRow[standardGasDensityColumnIndex]);

                // Enum.TryParse (case-sensitive here) accepts a member name or a numeric string.
                // An empty or unknown name fails and leaves MANUAL; saveMediumInfo writes the
                // member name, so saved values read back unchanged.
                EDensityCalculation currentDensityCalculation = EDensityCalculation.MANUAL;
                if (Enum.TryParse(currentRow[densityCalculationColumnIndex], out EDensityCalculation densityCalculationValue))
                {
                    currentDensityCalculation = densityCalculationValue;
                }

                // Unknown doubles as the no-value marker: saveMediumInfo writes Unknown as an
                // empty string, and the failing TryParse on that empty cell restores Unknown here.
                EDensityMedium currentMediumForDensityCorrection = EDensityMedium.Unknown;
                if (Enum.TryParse(currentRow[mediumForDensityCorrectionColumnIndex], out EDensityMedium mediumForDensityCorrectionValue))
                {
                    currentMediumForDensityCorrection = mediumForDensityCorrectionValue;
                }

                // An empty cell stays null. saveMediumInfo writes a null value through Nullable
                // ToString, which gives an empty string, so null round-trips. A non-empty but
                // malformed value still throws inside convertStringToDouble.
                Double? currentOperatingFillingLimit = null;
                if (!String.IsNullOrEmpty(currentRow[operatingFillingLimitColumnIndex]))
                {
                    currentOperatingFillingLimit = CUserDatabaseFile.convertStringToDouble(currentRow[operatingFillingLimitColumnIndex]);
                }
                
                Double? currentShrinkFactor = null;
                if (!String.IsNullOrEmpty(currentRow[shrinkFactorColumnIndex]))
                {
                    currentShrinkFactor = CUserDatabaseFile.convertStringToDouble(currentRow[shrinkFactorColumnIndex]);
                }

                CUserDatabaseMediumInfo newUserDatabaseMediumInfo = new()
                {
                    containerDensity = currentContainerDensity,
                    fluidDensity = currentFluidDensity,
                    gas = currentGas,
                    mediaId = currentMediaId,
                    manufacturer = currentManufacturer,
                    measuringLineDensity = currentMeasuringLineDensity,
                    mixedDensity = currentMixedDensity,
                    operatingPressure = currentOperatingPressure,
                    standardGasDensity = currentStandardGasDensity,
                    densityCalculation = currentDensityCalculation,
                    mediumForDensityCorrection = currentMediumForDensityCorrection,
                    operatingFillingLimit = currentOperatingFillingLimit,
                    shrinkFactor = currentShrinkFactor
                };

                yield return newUserDatabaseMediumInfo;
            }
        }

        /// <summary>
        /// Same lazy, row-by-row scheme as loadMediumInfo, producing one tank record per row of the
        /// "Tank" table.
        /// </summary>
        internal static IEnumerable<CUserDatabaseTankInfo> loadTankInfo(CTurboDataSet a_turboDataSet)
        {
            CTurboDataTable tankTable = a_turboDataSet.getTable("Tank");
            if (tankTable.rowCount == 0)
            {
                yield break;
            }
            int angleColumnIndex = tankTable.indexOfColumn("Winkel");
            int bottomCornerRadiusColumnIndex = tankTable.indexOfColumn("Radius_rho");
            int bottomRadiusColumnIndex = tankTable.indexOfColumn("Radius_R");
            int bottomShapeColumnIndex = tankTable.indexOfColumn("Bodenform");
            int diameterColumnIndex = tankTable.indexOfColumn("Durchmesser");
            int fillingLimitColumnIndex = tankTable.indexOfColumn("Zul_Fuellgrad(%)");
            int lengthColumnIndex = tankTable.indexOfColumn("Laenge");
            int mediaIdColumnIndex = tankTable.indexOfColumn(SUPPORTED_DEVICE_MEDIA_NAME);
            int tankIdColumnIndex = tankTable.indexOfColumn("Kennzeichen");

            int lengthOfMeasuringLineColumnIndex = tankTable.indexOfColumn(TANK_TABLE__LENGTH_HEIGHT_OF_MEASURING_LINE_COLUMN_NAME);
            int lowerPressurePipePositionColumnIndex = tankTable.indexOfColumn(TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_COLUMN_NAME);
            int lowerPressurePipePositionFactorXColumnIndex = tankTable.indexOfColumn(TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_FACTOR_X_COLUMN_NAME);
            int ownWeightColumnIndex = tankTable.indexOfColumn(TANK_TABLE__OWN_WEIGHT_COLUMN_NAME);
            int permissibleTotalWeightColumnIndex = tankTable.indexOfColumn(TANK_TABLE__PERMISSIBLE_TOTAL_WEIGHT_COLUMN_NAME);
            int totalVolumeColumnIndex = tankTable.indexOfColumn(TANK_TABLE__TOTAL_VOLUME_COLUMN_NAME);
            int transportVehicleColumnIndex = tankTable.indexOfColumn(TANK_TABLE__TRANSPORT_VEHICLE_COLUMN_NAME);
            int volumeAt20MAColumnIndex = tankTable.indexOfColumn(TANK_TABLE__VOLUME_AT_20_MA_COLUMN_NAME);

            for (Int32 i = 0; i < tankTable.rowCount; i++)
            {
                String[] currentRow = tankTable.getRow(i);
                Double currentAngle = CUserDatabaseFile.convertStringToDouble(currentRow[angleColumnIndex]);
                Double currentBottomCornerRadius = CUserDatabaseFile.convertStringToDouble(currentRow[bottomCornerRadiusColumnIndex]);
                Double currentBottomRadius = CUserDatabaseFile.convertStringToDouble(currentRow[bottomRadiusColumnIndex]);
                // The bottom shape is stored as its integer value. Int32.Parse throws on an empty
                // or non-integer cell, and any integer is cast even if it names no defined member;
                // saveTankInfo writes the same integer form.
                EContainerBottomShape currentBottomShape = (EContainerBottomShape)Int32.Parse(currentRow[bottomShapeColumnIndex]);
                Double currentDiameter = CUserDatabaseFile.convertStringToDouble(currentRow[diameterColumnIndex]);
                String currentMediaId = currentRow[mediaIdColumnIndex];
                Double currentFillingLimit = CUserDatabaseFile.convertStringToDouble(currentRow[fillingLimitColumnIndex]);
                Double currentLength = CUserDatabaseFile.convertStringToDouble(currentRow[lengthColumnIndex]);
                String currentTankId = currentRow[tankIdColumnIndex];

                Double? currentLengthOfMeasuringLine = null;
                if (!String.IsNullOrEmpty(currentRow[lengthOfMeasuringLineColumnIndex]))
                {
                    currentLengthOfMeasuringLine = CUserDatabaseFile.convertStringToDouble(currentRow[lengthOfMeasuringLineColumnIndex]);
                }

                /* If lower pressure pie position is not given, EContainerLowerPressurePipPosition.INSIDE makes most sence based on our test results. */
                ELowerPressurePipePosition currentLowerPressurePipePosition = ELowerPressurePipePosition.INSIDE;
                // saveTankInfo writes this enum as an integer string such as "1". Enum.TryParse
                // accepts numeric strings, so that value reads back as the member with value 1; an
                // empty cell keeps INSIDE.
                if (Enum.TryParse(currentRow[lowerPressurePipePositionColumnIndex], out ELowerPressurePipePosition lowerPressurePipePositionValue))
                {
                    currentLowerPressurePipePosition = lowerPressurePipePositionValue;
                }

                Double? currentlowerPressurePipePositionFactorX = null;
                if (!String.IsNullOrEmpty(currentRow[lowerPressurePipePositionFactorXColumnIndex]))
                {
                    currentlowerPressurePipePositionFactorX = CUserDatabaseFile.convertStringToDouble(currentRow[lowerPressurePipePositionFactorXColumnIndex]);
                }

                Int32? currentOwnWeight = null;
                // Int32.TryParse fails on an empty cell or a value with a decimal part such as
                // "15000.5", leaving null rather than throwing.
                if (Int32.TryParse(currentRow[ownWeightColumnIndex], out Int32 ownWeightValue))
                {
                    currentOwnWeight = ownWeightValue;
                }

                Int32? currentPermissibleTotalWeight = null;
                if (Int32.TryParse(currentRow[permissibleTotalWeightColumnIndex], out Int32 permissibleTotalWeightValue))
                {
                    currentPermissibleTotalWeight = permissibleTotalWeightValue;
                }

                Double? currentTotalVolume = null;
                if (!String.IsNullOrEmpty(currentRow[totalVolumeColumnIndex]))
                {
                    currentTotalVolume = CUserDatabaseFile.convertStringToDouble(currentRow[totalVolumeColumnIndex]);
                }

                Boolean? currentTransportVehicle = null;
                // Boolean.TryParse accepts "True" or "False" in any letter case, which is what
                // Boolean ToString writes on save; an empty cell leaves null.
                if (Boolean.TryParse(currentRow[transportVehicleColumnIndex], out Boolean transportVehicleValue))
                {
                    currentTransportVehicle = transportVehicleValue;
                }

                /* If volume at 20 mA is not given, EContainerVolumeAt20MA.NONE makes most sence based on our test results. */
                EVolumeAt20MA currentVolumeAt20MA = EVolumeAt20MA.NONE;
                // Round-trips like the lower-pressure pipe position: an integer string is written
                // on save and parsed back here, and an empty cell keeps NONE.
                if (Enum.TryParse(currentRow[volumeAt20MAColumnIndex], out EVolumeAt20MA volumeAt20MAValue))
                {
                    currentVolumeAt20MA = volumeAt20MAValue;
                }

                // The "Kennzeichen" column fills the label property, so label is what saveTankInfo
                // writes back to that column.
                CUserDatabaseTankInfo newUserDatabaseTankInfo = new()
                {
                    angle = currentAngle,
                    bottomCornerRadius = currentBottomCornerRadius,
                    bottomRadius = currentBottomRadius,
                    bottomShape = currentBottomShape,
                    diameter = currentDiameter,
                    mediaId = currentMediaId,
                    fillingLimit = currentFillingLimit,
                    label = currentTankId,
                    length = currentLength,

                    lengthOfMeasuringLine = currentLengthOfMeasuringLine,
                    lowerPressurePipePosition = currentLowerPressurePipePosition,
                    lowerPressurePipePositionFactorX = currentlowerPressurePipePositionFactorX,
                    ownWeight = currentOwnWeight,
                    permissibleTotalWeight = currentPermissibleTotalWeight,
                    isTransportVehicle = currentTransportVehicle,
                    totalVolume = currentTotalVolume,
                    volumeAt20MA = currentVolumeAt20MA
                };

                yield return newUserDatabaseTankInfo;
            }
        }

        /// <summary>
        /// Builds a new gas table, adds one row per record in enumeration order, and attaches it to
        /// the data set only after every row is built. If reading a record throws, no gas table is
        /// added.
        /// </summary>
        internal static void saveMediumInfo(CTurboDataSet a_newTurboDataSet, IEnumerable<CUserDatabaseMediumInfo> a_mediumInfo)
        {
            CTurboDataTable gasTable = createEmptyMedia7GasTurboDataTable();
            int containerDensityColumnIndex = gasTable.indexOfColumn("DichteGB");
            int fluidDensityColumnIndex = gasTable.indexOfColumn("DichteFL");
            int gasColumnIndex = gasTable.indexOfColumn("Gas");
            int mediaIdColumnIndex = gasTable.indexOfColumn(SUPPORTED_DEVICE_MEDIA_NAME);
            int manufacturerColumnIndex = gasTable.indexOfColumn("Hersteller");
            int measuringLineDensityColumnIndex = gasTable.indexOfColumn("DichteGL");
            int mixedDensityColumnIndex = gasTable.indexOfColumn("Mischdichte");
            int operatingPressureColumnIndex = gasTable.indexOfColumn("Druck");
            int standardGasDensityColumnIndex = gasTable.indexOfColumn("DichteGN");
            int densityCalculationColumnIndex = gasTable.indexOfColumn(GAS_TABLE__DENSITY_CALCULATION_COLUMN_NAME);
            int mediumForDensityCorrectionColumnIndex = gasTable.indexOfColumn(GAS_TABLE__MEDIUM_FOR_DENSITY_CORRECTION_COLUMN_NAME);
            int operatingFillingLimitColumnIndex = gasTable.indexOfColumn(GAS_TABLE__OPERATING_FILLING_LIMIT_COLUMN_NAME);
            int shrinkFactorColumnIndex = gasTable.indexOfColumn(GAS_TABLE__SHRINK_FACTOR_COLUMN_NAME);

            foreach (CUserDatabaseMediumInfo currentMediumInfo in a_mediumInfo)
            {
                String[] mediumRow = new String[14];
                // Double ToString uses the current culture and may write a comma, for example 1.5
                // as "1,5" under a German culture. convertStringToDouble maps the comma back, so
                // the value still reads back as 1.5.
                mediumRow[containerDensityColumnIndex] = currentMediumInfo.containerDensity.ToString();
                mediumRow[fluidDensityColumnIndex] = currentMediumInfo.fluidDensity.ToString();
                mediumRow[gasColumnIndex] = currentMediumInfo.gas;
                mediumRow[mediaIdColumnIndex] = currentMediumInfo.mediaId;
                mediumRow[manufacturerColumnIndex] = currentMediumInfo.manufacturer;
                mediumRow[measuringLineDensityColumnIndex] = currentMediumInfo.measuringLineDensity.ToString();
                mediumRow[mixedDensityColumnIndex] = currentMediumInfo.mixedDensity.ToString();
                mediumRow[operatingPressureColumnIndex] = currentMediumInfo.operatingPressure.ToString();
                mediumRow[standardGasDensityColumnIndex] = currentMediumInfo.standardGasDensity.ToString();
                mediumRow[densityCalculationColumnIndex] = currentMediumInfo.densityCalculation.ToString();
                // Writes Unknown as an empty cell rather than its name, matching the Unknown
                // default that loadMediumInfo falls back to.
                mediumRow[mediumForDensityCorrectionColumnIndex] = currentMediumInfo.mediumForDensityCorrection == EDensityMedium.Unknown ? String.Empty : currentMediumInfo.mediumForDensityCorrection.ToString();
                // Nullable ToString gives an empty string for null, which loadMediumInfo's
                // IsNullOrEmpty check turns back into null.
                mediumRow[operatingFillingLimitColumnIndex] = currentMediumInfo.operatingFillingLimit.ToString();
                mediumRow[shrinkFactorColumnIndex] = currentMediumInfo.shrinkFactor.ToString();

                gasTable.addRow(mediumRow);
            }
            a_newTurboDataSet.addTable(gasTable);
        }

        /// <summary>
        /// Mirrors saveMediumInfo for tanks: a fresh table from
        /// createEmptyMedia7TankTurboDataTable, one row per record, attached to the data set at the
        /// end.
        /// </summary>
        internal static void saveTankInfo(CTurboDataSet a_newTurboDataSet, IEnumerable<CUserDatabaseTankInfo> a_tankInfo)
        {
            CTurboDataTable tankTable = createEmptyMedia7TankTurboDataTable();
            int angleColumnIndex = tankTable.indexOfColumn("Winkel");
            int bottomCornerRadiusColumnIndex = tankTable.indexOfColumn("Radius_rho");
            int bottomRadiusColumnIndex = tankTable.indexOfColumn("Radius_R");
            int bottomShapeColumnIndex = tankTable.indexOfColumn("Bodenform");
            int diameterColumnIndex = tankTable.indexOfColumn("Durchmesser");
            int fillingLimitColumnIndex = tankTable.indexOfColumn("Zul_Fuellgrad(%)");
            int lengthColumnIndex = tankTable.indexOfColumn("Laenge");
            int mediaIdColumnIndex = tankTable.indexOfColumn(SUPPORTED_DEVICE_MEDIA_NAME);
            int tankIdColumnIndex = tankTable.indexOfColumn("Kennzeichen");
            int lengthOfMeasuringLineColumnIndex = tankTable.indexOfColumn(TANK_TABLE__LENGTH_HEIGHT_OF_MEASURING_LINE_COLUMN_NAME);
            int lowerPressurePipePositionColumnIndex = tankTable.indexOfColumn(TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_COLUMN_NAME);
            int lowerPressurePipePositionFactorXColumnIndex = tankTable.indexOfColumn(TANK_TABLE__LOWER_PRESSURE_PIPE_POSITION_FACTOR_X_COLUMN_NAME);
            int ownWeightColumnIndex = tankTable.indexOfColumn(TANK_TABLE__OWN_WEIGHT_COLUMN_NAME);
            int permissibleTotalWeightColumnIndex = tankTable.indexOfColumn(TANK_TABLE__PERMISSIBLE_TOTAL_WEIGHT_COLUMN_NAME);
            int totalVolumeColumnIndex = tankTable.indexOfColumn(TANK_TABLE__TOTAL_VOLUME_COLUMN_NAME);
            int transportVehicleColumnIndex = tankTable.indexOfColumn(TANK_TABLE__TRANSPORT_VEHICLE_COLUMN_NAME);
            int volumeAt20MAColumnIndex = tankTable.indexOfColumn(TANK_TABLE__VOLUME_AT_20_MA_COLUMN_NAME);

            foreach (CUserDatabaseTankInfo currentTankInfo in a_tankInfo)
            {
                String[] tankRow = new String[17];
                tankRow[angleColumnIndex] = currentTankInfo.angle.ToString();
                tankRow[bottomCornerRadiusColumnIndex] = currentTankInfo.bottomCornerRadius.ToString();
                tankRow[bottomRadiusColumnIndex] = currentTankInfo.bottomRadius.ToString();
                // The three enums are written as integers. loadTankInfo reads the bottom shape
                // with Int32.Parse and the other two with Enum.TryParse, and both accept this
                // form.
                tankRow[bottomShapeColumnIndex] = ((Int32)currentTankInfo.bottomShape).ToString();
                tankRow[diameterColumnIndex] = currentTankInfo.diameter.ToString();
                tankRow[fillingLimitColumnIndex] = currentTankInfo.fillingLimit.ToString();
                tankRow[lengthColumnIndex] = currentTankInfo.length.ToString();
                tankRow[mediaIdColumnIndex] = currentTankInfo.mediaId.ToString();
                tankRow[tankIdColumnIndex] = currentTankInfo.label;
                tankRow[lengthOfMeasuringLineColumnIndex] = currentTankInfo.lengthOfMeasuringLine.ToString();
                tankRow[lowerPressurePipePositionColumnIndex] = ((Int32)currentTankInfo.lowerPressurePipePosition).ToString();
                tankRow[lowerPressurePipePositionFactorXColumnIndex] = currentTankInfo.lowerPressurePipePositionFactorX.ToString();
                // A null own or total weight becomes an empty cell, which Int32.TryParse in
                // loadTankInfo rejects, giving null again.
                tankRow[ownWeightColumnIndex] = currentTankInfo.ownWeight.ToString();
                tankRow[permissibleTotalWeightColumnIndex] = currentTankInfo.permissibleTotalWeight.ToString();
                tankRow[totalVolumeColumnIndex] = currentTankInfo.totalVolume.ToString();
                // Writes "True", "False", or an empty string for null, matching what
                // Boolean.TryParse in loadTankInfo accepts or rejects.
                tankRow[transportVehicleColumnIndex] = currentTankInfo.isTransportVehicle.ToString();
                tankRow[volumeAt20MAColumnIndex] = ((Int32)currentTankInfo.volumeAt20MA).ToString();

                tankTable.addRow(tankRow);
            }
            a_newTurboDataSet.addTable(tankTable);
        }

        /// <summary>
        /// Writes the "_Main" table with two rows, FileVersion and SupportedDevices, which are
        /// exactly what determineUserDatabaseVersion looks up.
        /// </summary>
        internal static void saveMainTable(CTurboDataSet a_newTurboDataSet, Version a_version)
        {
            /* Changed default column name from "Table" to "ID". */
            CTurboDataTable mainTable = new(MAIN_TABLE_NAME);
            mainTable.addColumn(MAIN_TABLE__ID_COLUMN_NAME);
            mainTable.addColumn(MAIN_TABLE__VALUE_COLUMN_NAME);

            // The written version is the larger of the given version and 2.0. Null or 1.0, the
            // value reported for files without a main table, both give "2.0", while 2.1 stays
            // "2.1". Saved files therefore always load as the Media7 layout.
            String version = MEDIA7_DEFAULT_VERSION;
            if (a_version != null && a_version > new Version(MEDIA7_DEFAULT_VERSION))
            {
                version = a_version.ToString();
            }
            mainTable.addRow(new String[] { MAIN_TABLE__FILE_VERSION_NAME, version });
            // The value must equal SUPPORTED_DEVICE_MEDIA_NAME exactly; otherwise
            // determineUserDatabaseVersion returns null and Load throws.
            mainTable.addRow(new String[] { MAIN_TABLE__SUPPORTED_DEVICES_NAME, SUPPORTED_DEVICE_MEDIA_NAME });
            a_newTurboDataSet.addTable(mainTable);
        }
        #endregion methods
    }
}
