using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovis5007_TV4.Characteristics;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.StandardTrovis5007_TV4.Lookup;
using System;
using System.Linq;

namespace IXRIRIO.StandardTrovis5007_TV4
{
  /// <summary>
  /// Builds tank, level-to-volume table, vehicle and medium models from a flat parameter list and
  /// writes recalculated values back; eventMessage and isValid are shared static state across all
  /// calls.
  /// </summary>
  public class CMediaFactory
  {
    public static string eventMessage { get; private set; } = string.Empty;
    public static bool isValid { get; private set; } = true;

    public static double approximateValue(double a_fValue, double a_fMaxResultValue, Func<double, double> a_calculateValue) // searches for the result value in a_calculateValue in an Interval [0,a_fMaxResultValue] which is not equals zero
    {
      double fMax = a_fMaxResultValue; 
      double fMin = 0;

      double fVolume = 0;
      double fVolumeOld = 0;
      double fHeight = 0;

      // Bisection on [0, a_fMaxResultValue]; each pass halves the interval, so the loop ends only
      // when the function value comes within PRECISION of a_fValue.
      while (Math.Abs(a_fValue - fVolume) > CTrovis5007Constants.PRECISION)
      {
        fHeight = (fMax + fMin) / 2;
        fVolumeOld = fVolume;
        fVolume = a_calculateValue(fHeight);
        // An unchanged value between two passes means the bisection has stalled, so it reports
        // invalid dimensions and returns 0 instead of looping forever.
        if (fVolume == fVolumeOld)
        {
          eventMessage = "Invalid container dimensions!";
          isValid = false;
          return 0;
        }
        // Requires a_calculateValue to be increasing; a decreasing function moves the interval the
        // wrong way and ends in the stall check above.
        if (fVolume > a_fValue) fMax = fHeight; else fMin = fHeight; // assuming function is strictly monotonically increasing
      }

      return fHeight;
    }

    public static bool updateContainerData(
      IList<ITreeItem> a_parameters,
      IApplicationInfo a_applicationInfo,
      EKnownParameters a_knownParametersForBall = EKnownParameters.DIAMETER_HEIGHT,
      int a_initialOffset = CGuiSapDataTreeConstants.ELEMENT_NUMBER_BEFORE_DATA_START)
    {
      // mutable
      int nOffset = a_initialOffset;
      isValid = true;

      CContainer container = createContainerFromData(a_parameters, ref nOffset, a_knownParametersForBall);
      CCharacteristic characteristic = createCharacteristicFromData(a_parameters, ref nOffset);

      container.init(characteristic.gridPoints);
      // Container problems replace the message and set isValid to false, as does an earlier
      // failure in approximateValue.
      if (!container.isValid || !isValid)
      {
        eventMessage = !string.IsNullOrEmpty(container.validityMessage) ? container.validityMessage : eventMessage;
        isValid = false;
      }

      // A failing container or level-to-volume table leaves isValid false after this call; the method
      // still returns true.
      characteristic.init(container, 1000);
      if (!characteristic.isValid)
      {
        eventMessage = !string.IsNullOrEmpty(characteristic.validityMessage) ? characteristic.validityMessage : eventMessage;
        isValid = false;
      }

      // The read pass moved nOffset past the data, so it is reset so the write pass lands on the
      // same items it read.
      nOffset = a_initialOffset;
      extractDataFromContainer(container, a_parameters, ref nOffset);
      extractDataFromCharacteristic(characteristic, a_parameters, ref nOffset);

      return true;
    }

    public static bool updateMediumData(
      IList<ITreeItem> a_parameters,
      IApplicationInfo a_applicationInfo,
      EMediumFlags a_mediumFlag,
      int a_initialOffset = CGuiSapDataTreeConstants.ELEMENT_NUMBER_BEFORE_DATA_START)
    {
      // mutable
      int nOffset = a_initialOffset;

      isValid = true;
      CContainer container = createContainerFromData(a_parameters, ref nOffset);
      CContainerSystem containerSysten = createContainerSystemFromData(a_parameters, ref nOffset);
      CMedium medium = createMediumFromData(a_parameters, ref nOffset, a_mediumFlag);

      // The container must be initialized before the medium, which is computed from it and from
      // the vehicle data.
      container.init();
      if (!container.isValid || !isValid)
      {
        eventMessage = !string.IsNullOrEmpty(container.validityMessage) ? container.validityMessage : eventMessage;
        isValid = false;
      }

      medium.init(container, containerSysten);

      nOffset = a_initialOffset;
      extractDataFromContainer(container, a_parameters, ref nOffset);
      extractDataFromContainerSystem(containerSysten, a_parameters, ref nOffset);
      extractDataFromMedium(medium, a_parameters, ref nOffset);

      return true;
    }


    /// <summary>
    /// Updates a_parament.
    /// </summary>
    /// <param name="a_parameters">List of parameters in which the new values shall be updated</param>
    /// <param name="a_applicationInfo">IApplicationInfo instance (not used)</param>
    /// <param name="a_permissibleParameter">
    /// Determines which parameter shall be used for initialization.
    /// </param>
    /// <param name="a_nOffset">
    /// Start index at which the parameters shall be read.
    /// </param>
    public static bool updateContainerDataByPermissibleValue(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo,
      EPermissibleParameter a_permissibleParameter,
      int a_nOffset)
    {
      // mutable
      CContainer container = createContainerFromData(a_parameters, ref a_nOffset);

      container.init(null, a_permissibleParameter);

      // Writing back always starts at index 1, whatever a_nOffset was when reading.
      a_nOffset = CGuiSapDataTreeConstants.ELEMENT_NUMBER_BEFORE_DATA_START;
      extractDataFromContainer(container, a_parameters, ref a_nOffset);
      return true;
    }

    /// <summary>
    /// Creates characteristics from List of parameters with offset.
    /// </summary>
    /// <param name="a_parameters">
    /// List of parameters which shall be converted
    /// </param>
    /// <param name="a_nOffset">
    /// Start index at which the parameters shall be read.
    /// </param>
    /// <returns>CCharacteristic</returns>
    public static CCharacteristic createCharacteristicFromData(
      IList<ITreeItem> a_parameters,
      ref int a_nOffset)
    {
      CCharacteristic characteristic = new CCharacteristic();
      // The grid point count comes first, followed by level/volume pairs; a_parameters must hold 1
      // + 2 × count items from the offset.
      characteristic.gridPointCount = a_parameters[a_nOffset].intValue;
      a_nOffset++;

      for (int i = 0; i < characteristic.gridPointCount; i++)
      {
        characteristic.gridPoints.Add(
          new CGridPoint
          {
            level = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_HUNDREDTH_THOUSANDTH, // m
            volume = a_parameters[a_nOffset + 1].doubleValue * CTrovis5007Constants.SCALING_FACTOR_HUNDREDTH_THOUSANDTH // m³
          });
        a_nOffset += 2;
      }
      return characteristic;
    }

    /// <summary>
    /// Creates container from List of parameters with offset.
    /// </summary>
    /// <param name="a_parameters">List of parameters which shall be converted</param>
    /// <param name="a_nOffset">Start index at which the parameters shall be read.</param>
    /// <returns>
    /// Returns fully initialized CContainer instance.
    /// ---
    /// </returns>
    [System.Diagnostics.DebuggerStepThrough]
    public static CContainer createContainerFromData(IList<ITreeItem> a_parameters, ref int a_nOffset)
    {
      return createContainerFromData(a_parameters, ref a_nOffset, EKnownParameters.DIAMETER_HEIGHT);
    }

    /// <summary>
    /// Creates container from List of parameters with offset.
    /// </summary>
    /// <param name="a_parameters">List of parameters which shall be converted</param>
    /// <param name="a_nOffset">Start index at which the parameters shall be read.</param>
    /// <returns>
    /// Returns fully initialized CContainer instance.
    /// ---
    /// </returns>
    public static CContainer createContainerFromData(IList<ITreeItem> a_parameters, ref int a_nOffset, EKnownParameters a_knownParametersForBall)
    {

      // Fixed read order: known parameters, type, bottom shape, radius, flanging radius, diameter,
      // height, volume, one skipped item, then the permissible values and
      // measuring line height. The extract methods must keep the same order.
      EKnownParameters knownParameters = (EKnownParameters)a_parameters[a_nOffset].intValue;
      a_nOffset++;
      EContainerType containerType = (EContainerType)a_parameters[a_nOffset].intValue;
      a_nOffset++;
      EContainerBottomShape bottomShape = (EContainerBottomShape)a_parameters[a_nOffset].intValue;
      a_nOffset++;


      double radius = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_THOUSANDTH; // m
      a_nOffset++;

      double flangingRadius = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_THOUSANDTH; // m
      a_nOffset++;

      double diameter = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_THOUSANDTH; // m
      // The upper limit comes from the item's maxValue, scaled and rounded to a whole number.
      double maxDiameter = Math.Round(a_parameters[a_nOffset].maxValue * CTrovis5007Constants.SCALING_FACTOR_THOUSANDTH); // m
      a_nOffset++;

      double height = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_THOUSANDTH; // m
      a_nOffset++;

      // Unlike the lengths, the volume is not scaled.
      double volume = a_parameters[a_nOffset].doubleValue; // m³
      a_nOffset++;

      // A ball has only two meaningful modes. Height and flanging radius are made equal, or
      // volume alone is used, whatever the stored mode was.
      if (containerType == EContainerType.BALL)
      {
        switch (a_knownParametersForBall)
        {
          case EKnownParameters.DIAMETER_VOLUME:
          case EKnownParameters.DIAMETER_HEIGHT:
            height = flangingRadius; // Container Height := Flanging Radius
            knownParameters = EKnownParameters.DIAMETER_HEIGHT;
            break;
          case EKnownParameters.HEIGHT:
            flangingRadius = height;// Flanging Radius := Container Height
            knownParameters = EKnownParameters.DIAMETER_HEIGHT;
            break;
          case EKnownParameters.VOLUME:
          case EKnownParameters.HEIGHT_VOLUME:
            knownParameters = EKnownParameters.VOLUME;
            break;
          default:
            // Any other enum value throws, so new EKnownParameters members must be added here.
            throw new NotSupportedException($"{a_knownParametersForBall}");
        }
      }

      CContainer container = new CContainer(containerType, knownParameters, radius, flangingRadius, diameter, maxDiameter, height, volume, bottomShape);
      // Skips one item between the volume and the permissible height.
      a_nOffset++;

      container.permissibleHeight = a_parameters[a_nOffset].doubleValue;
      a_nOffset++;

      container.permissibleVolume = a_parameters[a_nOffset].doubleValue;
      a_nOffset++;

      container.permissibleFillingLimit = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_HUNDREDTH;
      a_nOffset++;

      container.measuringLineHeight = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_THOUSANDTH;
      a_nOffset++;

      return container;
    }

    /// <summary>
    /// Creates containerSystem from List of parameters with offset.
    /// </summary>
    /// <param name="a_parameters">List of parameters which shall be converted</param>
    /// <param name="a_nOffset">Start index at which the parameters shall be read.</param>
    /// <returns>
    /// Returns fully initialized CContainerSystem instance.
    /// ---
    /// </returns>
    public static CContainerSystem createContainerSystemFromData(IList<ITreeItem> a_parameters, ref int a_nOffset)
    {
      CContainerSystem containerSysten = new CContainerSystem();

      containerSysten.isVehicle = a_parameters[a_nOffset].intValue == 1;
      a_nOffset++;

      containerSysten.permissibleTotalWeight = a_parameters[a_nOffset].intValue;
      a_nOffset++;

      containerSysten.vehicleWeight = a_parameters[a_nOffset].intValue;
      a_nOffset++;

      // A payload that differs from the object's current value is treated as user input and the
      // vehicle weight is derived from it; otherwise the payload is derived. E.g. 40000 total −
      // 15000 vehicle gives 25000.
      if (containerSysten.maxPayload != a_parameters[a_nOffset].intValue) // Max Payload changed in GUI
      {
        containerSysten.maxPayload = a_parameters[a_nOffset].intValue;
        containerSysten.vehicleWeight = containerSysten.permissibleTotalWeight - containerSysten.maxPayload;
      }
      else // permissibleTotalWeight or vehicleWeight changed
      {
        containerSysten.maxPayload = containerSysten.permissibleTotalWeight - containerSysten.vehicleWeight;
      }
      a_nOffset++;

      containerSysten.nominalCapacity = (ENominalCapacity)a_parameters[a_nOffset].intValue;
      a_nOffset++;

      return containerSysten;
    }


    public static CMedium createMediumFromData(IList<ITreeItem> a_parameters, ref int a_nOffset, EMediumFlags a_mediumFlags = EMediumFlags.NONE)
    {
      CMedium medium = new CMedium
      {
        mediumFlags = a_mediumFlags,
        code = a_parameters[a_nOffset].Value
      };
      a_nOffset++;

      medium.unit = (EMediumUnit)a_parameters[a_nOffset].intValue;
      a_nOffset++;

      medium.shrinkFactor = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_HUNDREDTH_THOUSANDTH;
      a_nOffset++;

      medium.rhoFluid = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_DENSITY;
      a_nOffset++;

      medium.rhoStandardGas = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_DENSITY;
      a_nOffset++;

      medium.rhoContainer = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_DENSITY;
      a_nOffset++;

      medium.rhoMeasuringLine = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_DENSITY;
      a_nOffset++;

      medium.rhoMixed = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_DENSITY;
      a_nOffset++;


      medium.loadFillingLimit = a_parameters[a_nOffset].intValue;
      a_nOffset++;

      medium.operatingFillingLimit = a_parameters[a_nOffset].intValue * CTrovis5007Constants.SCALING_FACTOR_HUNDREDTH;
      a_nOffset++;

      medium.isPressureAdded = Convert.ToBoolean(a_parameters[a_nOffset].intValue);
      a_nOffset++;

      medium.operatingPressure = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_THOUSANDTH;
      a_nOffset++;

      // Skips the operating density item so the offsets stay aligned with the list.
      a_nOffset++; /* operating density is a fixed value, which can only be altered in turboLab*/

      medium.usePressureData = Convert.ToBoolean(a_parameters[a_nOffset].intValue);
      a_nOffset++;

      medium.demandedMinDifferentialPressure = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_HUNDREDTH;
      a_nOffset++;

      medium.demandedMaxDifferentialPressure = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_HUNDREDTH;
      a_nOffset++;

      medium.referenceEndValue = a_parameters[a_nOffset].doubleValue * CTrovis5007Constants.SCALING_FACTOR_HUNDREDTH;
      a_nOffset++;

      // Any value other than SwitchedOff turns the correction on.
      medium.isGasColumnCorrectionActive = Convert.ToBoolean(a_parameters[a_nOffset].intValue != (int)EGasColumnCorrection.Off);
      a_nOffset++;

      medium.maxCapacityNominal = a_parameters[a_nOffset].intValue;
      a_nOffset++;

      medium.safeCapacityNominal = a_parameters[a_nOffset].intValue;
      a_nOffset++;

      medium.usableCapacityWork = a_parameters[a_nOffset].intValue;
      a_nOffset++;

      medium.minDifferentialPressure = a_parameters[a_nOffset].intValue;
      a_nOffset++;

      medium.maxDifferentialPressure = a_parameters[a_nOffset].intValue;
      a_nOffset++;

      return medium;
    }

    /// <summary>
    /// Updates a_parament to match a_characteristic.
    /// </summary>
    public static void extractDataFromCharacteristic(CCharacteristic a_characteristic, IList<ITreeItem> a_parameters, ref int a_nOffset)
    {
      // Skips the grid point count item; the table size is never written back.
      a_nOffset++;

      for (int i = 0; i < a_characteristic.gridPoints.Count; i++)
      {
        a_parameters[a_nOffset].doubleValue = a_characteristic.gridPoints[i].level / CTrovis5007Constants.SCALING_FACTOR_HUNDREDTH_THOUSANDTH;
        a_parameters[a_nOffset + 1].doubleValue = a_characteristic.gridPoints[i].volume / CTrovis5007Constants.SCALING_FACTOR_HUNDREDTH_THOUSANDTH;

        a_nOffset += 2;
      }
    }

    /// <summary>
    /// Updates a_parament to match a_container.
    /// </summary>
    public static void extractDataFromContainer(CContainer a_container, IList<ITreeItem> a_parameters, ref int a_nOffset)
    {
      // Skips the known parameters, type and bottom shape items.
      a_nOffset += 3;

      // The radius and flanging radius of the first container end go into the two items after the
      // three skipped ones. If there is no end, those items keep their old values.
      CContainerEnd first = a_container.parts.FirstOrDefault(item => item is CContainerEnd) as CContainerEnd;
      if (first != null)
      {
        a_parameters[a_nOffset].doubleValue = first.radius / CTrovis5007Constants.SCALING_FACTOR_THOUSANDTH;
        a_parameters[a_nOffset + 1].doubleValue = first.flangingRadius / CTrovis5007Constants.SCALING_FACTOR_THOUSANDTH;
      }


      // Needed so the read and write offsets match: the reader has no items for these two values,
      // so this layout is shifted from it by two.
      a_nOffset += 2;

      a_parameters[a_nOffset].doubleValue = a_container.diameter / CTrovis5007Constants.SCALING_FACTOR_THOUSANDTH;
      a_nOffset++;
      a_parameters[a_nOffset].doubleValue = a_container.height / CTrovis5007Constants.SCALING_FACTOR_THOUSANDTH;
      a_nOffset++;

      a_parameters[a_nOffset].doubleValue = a_container.volume;
      a_nOffset++;

      // Writes the static column plus the measuring line height into the measuring height item,
      // unscaled.
      a_parameters[a_nOffset].doubleValue = a_container.staticColumn + a_container.measuringLineHeight;
      a_nOffset++;

      a_parameters[a_nOffset].doubleValue = a_container.permissibleHeight;
      a_nOffset++;

      a_parameters[a_nOffset].doubleValue = a_container.permissibleVolume;
      a_nOffset++;

      a_parameters[a_nOffset].doubleValue = a_container.permissibleFillingLimit / CTrovis5007Constants.SCALING_FACTOR_HUNDREDTH;
      a_nOffset++;

      // Skips the measuring line height item so the offset ends one past it.
      a_nOffset++; /* measuringLineHeight is always in md units*/
    }

    /// <summary>
    /// Updates a_parament to match a_containerSysten.
    /// </summary>
    public static void extractDataFromContainerSystem(CContainerSystem a_containerSysten, IList<ITreeItem> a_parameters, ref int a_nOffset)
    {
      // The vehicle flag is not written back; nominal capacity is skipped at the end as well.
      a_nOffset++;
      a_parameters[a_nOffset].intValue = a_containerSysten.permissibleTotalWeight;
      a_nOffset++;

      a_parameters[a_nOffset].intValue = a_containerSysten.vehicleWeight;
      a_nOffset++;

      a_parameters[a_nOffset].intValue = a_containerSysten.maxPayload;
      a_nOffset++;


      a_nOffset++;
    }

    public static void extractDataFromMedium(CMedium a_medium, IList<ITreeItem> a_parameters, ref int a_nOffset)
    {
      // The unit and shrink factor items are skipped; only the code is rewritten here.
      a_parameters[a_nOffset].Value = a_medium.code;
      a_nOffset++;
      a_nOffset++;
      a_nOffset++;

      a_parameters[a_nOffset].doubleValue = a_medium.rhoFluid / CTrovis5007Constants.SCALING_FACTOR_DENSITY;
      a_nOffset++;

      a_parameters[a_nOffset].doubleValue = a_medium.rhoStandardGas / CTrovis5007Constants.SCALING_FACTOR_DENSITY;
      a_nOffset++;

      a_parameters[a_nOffset].doubleValue = a_medium.rhoContainer / CTrovis5007Constants.SCALING_FACTOR_DENSITY;
      a_nOffset++;

      a_parameters[a_nOffset].doubleValue = a_medium.rhoMeasuringLine / CTrovis5007Constants.SCALING_FACTOR_DENSITY;
      a_nOffset++;

      // The mixed density is rounded to a whole number on write, while it is read as a double.
      a_parameters[a_nOffset].intValue = Convert.ToInt32(a_medium.rhoMixed / CTrovis5007Constants.SCALING_FACTOR_DENSITY);
      a_nOffset++;

      // A NaN value is cast directly instead of passing through Convert.ToInt32, which throws on
      // NaN.
      a_parameters[a_nOffset].intValue = double.IsNaN(a_medium.loadFillingLimit) ? (int)a_medium.loadFillingLimit : Convert.ToInt32(a_medium.loadFillingLimit);
      a_nOffset++;

      a_parameters[a_nOffset].doubleValue = a_medium.operatingFillingLimit / CTrovis5007Constants.SCALING_FACTOR_HUNDREDTH;
      a_nOffset++;

      a_parameters[a_nOffset].intValue = a_medium.isPressureAdded ? 1 : 0;
      a_nOffset++;

      a_parameters[a_nOffset].doubleValue = a_medium.operatingPressure / CTrovis5007Constants.SCALING_FACTOR_THOUSANDTH;
      a_nOffset++;

      a_nOffset++; /*is readonly*/

      /*hotfix Trovis5000LabGUI*/
      a_nOffset++; /*temperature*/

      a_parameters[a_nOffset].doubleValue = a_medium.demandedMinDifferentialPressure / CTrovis5007Constants.SCALING_FACTOR_HUNDREDTH;
      a_nOffset++;

      a_parameters[a_nOffset].doubleValue = a_medium.demandedMaxDifferentialPressure / CTrovis5007Constants.SCALING_FACTOR_HUNDREDTH;
      a_nOffset++;


      // The reference end value is converted into the medium's unit before scaling back by 100.
      a_parameters[a_nOffset].doubleValue = a_medium.convertFromCubicMetersToUnit(a_medium.referenceEndValue, a_medium.unit, a_medium.referenceEndValue) / CTrovis5007Constants.SCALING_FACTOR_HUNDREDTH;
      a_nOffset++;
      

      a_nOffset++; /*is readonly*/

      a_parameters[a_nOffset].doubleValue = a_medium.convertFromCubicMetersToUnit(a_medium.maxCapacityNominal, a_medium.unit, a_medium.referenceEndValue);
      a_nOffset++;

      a_parameters[a_nOffset].doubleValue = a_medium.convertFromCubicMetersToUnit(a_medium.safeCapacityNominal, a_medium.unit, a_medium.referenceEndValue);
      a_nOffset++;

      a_parameters[a_nOffset].doubleValue = a_medium.convertFromCubicMetersToUnit(a_medium.usableCapacityWork, a_medium.unit, a_medium.referenceEndValue);
      a_nOffset++;

      a_parameters[a_nOffset].intValue = double.IsNaN(a_medium.minDifferentialPressure) ? (int)a_medium.minDifferentialPressure : Convert.ToInt32(a_medium.minDifferentialPressure);
      a_nOffset++;

      a_parameters[a_nOffset].intValue = double.IsNaN(a_medium.maxDifferentialPressure) ? (int)a_medium.maxDifferentialPressure : Convert.ToInt32(a_medium.maxDifferentialPressure);
      a_nOffset++;
    }
  }
}
