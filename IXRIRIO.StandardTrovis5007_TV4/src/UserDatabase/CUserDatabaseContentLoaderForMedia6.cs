using System;
using System.Collections.Generic;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase
{
    /// <summary>
    /// Reads the gas and tank tables of a user database in the older format, which holds only the
    /// columns that both formats share; the values that only the newer format holds get their
    /// defaults.
    /// </summary>
    internal class CUserDatabaseContentLoaderForMedia6
    {
        #region methods

        internal static IEnumerable<CUserDatabaseMediumInfo> loadMediumInfo(CTurboDataSet a_turboDataSet)
        {
            CTurboDataTable gasTable = a_turboDataSet.getTable("Gas");
            if (gasTable == null || gasTable.rowCount == 0)
            {
                yield break;
            }
            int containerDensityColumnIndex = gasTable.indexOfColumn("DichteGB");
            int fluidDensityColumnIndex = gasTable.indexOfColumn("DichteFL");
            int gasColumnIndex = gasTable.indexOfColumn("Gas");
            int mediaIdColumnIndex = gasTable.containsColumn(CUserDatabaseContentLoaderForMedia7.SUPPORTED_DEVICE_MEDIA_NAME) ? gasTable.indexOfColumn(CUserDatabaseContentLoaderForMedia7.SUPPORTED_DEVICE_MEDIA_NAME) : -1;
            int manufacturerColumnIndex = gasTable.indexOfColumn("Hersteller");
            int measuringLineDensityColumnIndex = gasTable.indexOfColumn("DichteGL");
            int mixedDensityColumnIndex = gasTable.indexOfColumn("Mischdichte");
            int operatingPressureColumnIndex = gasTable.indexOfColumn("Druck");
            int standardGasDensityColumnIndex = gasTable.indexOfColumn("DichteGN");

            for (Int32 i = 0; i < gasTable.rowCount; i++)
            {
                String[] currentRow = gasTable.getRow(i);
                yield return new CUserDatabaseMediumInfo()
                {
                    containerDensity = CUserDatabaseFile.convertStringToDouble(currentRow[containerDensityColumnIndex]),
                    fluidDensity = CUserDatabaseFile.convertStringToDouble(currentRow[fluidDensityColumnIndex]),
                    gas = currentRow[gasColumnIndex],
                    mediaId = mediaIdColumnIndex < 0 ? String.Empty : currentRow[mediaIdColumnIndex],
                    manufacturer = currentRow[manufacturerColumnIndex],
                    measuringLineDensity = CUserDatabaseFile.convertStringToDouble(currentRow[measuringLineDensityColumnIndex]),
                    mixedDensity = CUserDatabaseFile.convertStringToDouble(currentRow[mixedDensityColumnIndex]),
                    operatingPressure = CUserDatabaseFile.convertStringToDouble(currentRow[operatingPressureColumnIndex]),
                    standardGasDensity = CUserDatabaseFile.convertStringToDouble(currentRow[standardGasDensityColumnIndex]),
                    densityCalculation = EDensityCalculation.MANUAL,
                    mediumForDensityCorrection = EDensityMedium.Unknown
                };
            }
        }

        internal static IEnumerable<CUserDatabaseTankInfo> loadTankInfo(CTurboDataSet a_turboDataSet)
        {
            CTurboDataTable tankTable = a_turboDataSet.getTable("Tank");
            if (tankTable == null || tankTable.rowCount == 0)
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
            int mediaIdColumnIndex = tankTable.containsColumn(CUserDatabaseContentLoaderForMedia7.SUPPORTED_DEVICE_MEDIA_NAME) ? tankTable.indexOfColumn(CUserDatabaseContentLoaderForMedia7.SUPPORTED_DEVICE_MEDIA_NAME) : -1;
            int tankIdColumnIndex = tankTable.indexOfColumn("Kennzeichen");

            for (Int32 i = 0; i < tankTable.rowCount; i++)
            {
                String[] currentRow = tankTable.getRow(i);
                yield return new CUserDatabaseTankInfo()
                {
                    angle = CUserDatabaseFile.convertStringToDouble(currentRow[angleColumnIndex]),
                    bottomCornerRadius = CUserDatabaseFile.convertStringToDouble(currentRow[bottomCornerRadiusColumnIndex]),
                    bottomRadius = CUserDatabaseFile.convertStringToDouble(currentRow[bottomRadiusColumnIndex]),
                    bottomShape = (EContainerBottomShape)Int32.Parse(currentRow[bottomShapeColumnIndex]),
                    diameter = CUserDatabaseFile.convertStringToDouble(currentRow[diameterColumnIndex]),
                    mediaId = mediaIdColumnIndex < 0 ? String.Empty : currentRow[mediaIdColumnIndex],
                    fillingLimit = CUserDatabaseFile.convertStringToDouble(currentRow[fillingLimitColumnIndex]),
                    label = currentRow[tankIdColumnIndex],
                    length = CUserDatabaseFile.convertStringToDouble(currentRow[lengthColumnIndex]),

                    lengthOfMeasuringLine = CUserDatabaseContentLoaderForMedia7.LENGTH_HEIGHT_OF_MEASURING_LINE_DEFAULT_VALUE,
                    lowerPressurePipePosition = ELowerPressurePipePosition.INSIDE,
                    ownWeight = CUserDatabaseContentLoaderForMedia7.OWN_WEIGHT_DEFAULT_VALUE,
                    permissibleTotalWeight = CUserDatabaseContentLoaderForMedia7.PERMISSIBLE_TOTAL_WEIGHT_DEFAULT_VALUE,
                    isTransportVehicle = CUserDatabaseContentLoaderForMedia7.IS_TRANSPORT_VEHICLE_DEFAULT_VALUE,
                    volumeAt20MA = EVolumeAt20MA.NONE
                };
            }
        }

        #endregion methods
    }
}
