using System;
using IXRIRIO.Common;
using System.Linq;
using IXRIRIO.StandardTrovis5007_TV4.Containers;


namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
    /// <summary>
    /// Class CMedium for Media in TV5007_TV4.
    /// </summary>
    public class CMedium : CNotifyPropertyChangedObject, IListMedium
    {
        /// <summary>
        /// Gets or sets relative volume.
        /// </summary>
        /// <value> Value of relative volume </value>
        public double relativeVolume
        {
            get { return m_fRelativeVolume; }
            set { m_fRelativeVolume = value; }
        }

        /// <summary>
        /// Gets or sets rho standard gas.
        /// </summary>
        /// <value> Value of rho standard gas </value>
        public double rhoStandardGas
        {
            get { return m_fRhoStandardGas; }
            set { m_fRhoStandardGas = value; }
        }

        /// <summary>
        /// Gets or sets rho fluid.
        /// </summary>
        /// <value> Value of rho fluid </value>
        public double rhoFluid
        {
            get { return m_fRhoFluid; }
            set { m_fRhoFluid = value; }
        }

        /// <summary>
        /// Gets or sets rho mixed.
        /// </summary>
        /// <value> Value of rho mixed </value>
        public double rhoMixed
        {
            get { return m_fRhoMixed; }
            set { m_fRhoMixed = value; }
        }

        /// <summary>
        /// Gets or sets rho container.
        /// </summary>
        /// <value> Value of rho container </value>
        public double rhoContainer
        {
            get { return m_fRhoContainer; }
            set { m_fRhoContainer = value; }
        }

        /// <summary>
        /// Gets or sets rho measuring line.
        /// </summary>
        /// <value> Value of rho measuring line </value>
        public double rhoMeasuringLine
        {
            get { return m_fRhoMeasuringLine; }
            set { m_fRhoMeasuringLine = value; }
        }

        /// <summary>
        /// Gets or sets loadFillingLimit.
        /// </summary>
        /// <value> Value of loadFillingLimit </value>
        public double loadFillingLimit
        {
            get { return m_fLoadFillingLimit; }
            set { m_fLoadFillingLimit = value; }
        }

        /// <summary>
        /// Gets or sets operatingFillingLimit.
        /// </summary>
        /// <value> Value of operatingFillingLimit </value>
        public double operatingFillingLimit
        {
            get { return m_fOperatingFillingLimit; }
            set { m_fOperatingFillingLimit = value; }
        }

        /// <summary>
        /// Gets or sets shrinkFactor.
        /// </summary>
        /// <value> Value of shrinkFactor </value>
        public double shrinkFactor
        {
            get { return m_fShrinkFactor; }
            set { m_fShrinkFactor = value; }
        }

        /// <summary>
        /// Gets or sets usePressureData.
        /// </summary>
        /// <value> Value of usePressureData </value>
        public bool usePressureData { get; set; }

        /// <summary>
        /// Gets or sets isPressureAdded.
        /// </summary>
        /// <value> Value of isPressureAdded </value>
        public bool isPressureAdded { get; set; }

        /// <summary>
        /// Gets or sets isGasColumnCorrectionActive.
        /// </summary>
        /// <value> Value of isGasColumnCorrectionActive </value>
        public bool isGasColumnCorrectionActive { get; set; }

        /// <summary>
        /// Gets or sets usableCapacityWork.
        /// </summary>
        /// <value> Value of usableCapacityWork </value>
        public double usableCapacityWork { get; set; }

        /// <summary>
        /// Gets or sets demandedMaxDifferentialPressure.
        /// </summary>
        /// <value> Value of demandedMaxDifferentialPressure </value>
        public double demandedMaxDifferentialPressure { get; set; }

        /// <summary>
        /// Gets or sets demandedMinDifferentialPressure.
        /// </summary>
        /// <value> Value of demandedMinDifferentialPressure </value>
        public double demandedMinDifferentialPressure { get; set; }

        /// <summary>
        /// Gets or sets code.
        /// </summary>
        /// <value> Value of code </value>
        public string code { get; set; }

        /// <summary>
        /// Gets or sets unit.
        /// </summary>
        /// <value> Value of unit </value>
        public EMediumUnit unit { get; set; }

        /// <summary>
        /// Gets or sets mediumFlags.
        /// </summary>
        /// <value> Value of mediumFlags </value>
        public EMediumFlags mediumFlags { get; set; }

        /// <summary>
        /// Gets or sets reference end value.
        /// </summary>
        public double referenceEndValue { get; set; }

        /// <summary>
        /// Gets or sets max capacity nominal.
        /// </summary>
        /// <value> Value of max capacity nominal </value>
        public double maxCapacityNominal { get; set; }

        /// <summary>
        /// Gets or sets safe capacity nominal.
        /// </summary>
        /// <value> Value of safe capacity nominal </value>
        public double safeCapacityNominal { get; set; }

        /// <summary>
        /// Gets or sets max differential pressure.
        /// </summary>
        /// <value> Value of max differential pressure </value>
        public double maxDifferentialPressure { get; set; }

        /// <summary>
        /// Gets or sets min differential pressure.
        /// </summary>
        /// <value> Value of min differential pressure </value>
        public double minDifferentialPressure { get; set; }

        /// <summary>
        /// Gets or sets valid value for property maxDifferentialPressure. 
        /// </summary>
        public bool IsMaxDP100Valid
        {
            get { return m_isMaxDP100Valid; }
            set
            {
                if (value != m_isMaxDP100Valid)
                {
                    m_isMaxDP100Valid = value;
                    raisePropertyChangedEvent("IsMaxDP100Valid");
                }
            }
        }
        /// <summary>
        /// Gets or sets valid value for property minDifferentialPressure. 
        /// </summary>
        public bool IsMinDP100Valid
        {
            get { return m_isMinDP100Valid; }
            set
            {
                if (value != m_isMinDP100Valid)
                {
                    m_isMinDP100Valid = value;
                    raisePropertyChangedEvent("IsMinDP100Valid");
                }
            }
        }

        private double m_fRelativeVolume;
        private double m_fRhoFluid;
        private double m_fRhoContainer;
        private double m_fRhoMeasuringLine;
        private double m_fRhoMixed;
        private double m_fRhoStandardGas;
        private double m_fLoadFillingLimit = 100;
        private double m_fOperatingFillingLimit = 100;
        private double m_fShrinkFactor = 0;
        private bool m_isMaxDP100Valid;
        private bool m_isMinDP100Valid;

        /// <summary>
        /// Gets or sets operating pressure.
        /// </summary>
        public double operatingPressure { get; set; }

        /// <summary>
        /// Converts a value from base unit (cubic meter) to target unit.
        /// </summary>
        public double convertFromCubicMetersToUnit(double a_fBaseValue, EMediumUnit a_unit, double a_fRelativeVolume)
        {
            switch (a_unit)
            {
                case EMediumUnit.KILOGRAM:
                    return this.m_fRhoStandardGas * a_fBaseValue;

                case EMediumUnit.CUBIC_METER:
                    return a_fBaseValue;

                case EMediumUnit.CUBIC_FEET:
                    return (a_fBaseValue * 35.314667);

                case EMediumUnit.POUND:
                    return (this.m_fRhoStandardGas * a_fBaseValue) * 2.2046226;

                // Percent is relative to a_fRelativeVolume, so a zero relative volume gives
                // infinity or NaN rather than an exception.
                case EMediumUnit.PERCENT:
                    return a_fBaseValue / a_fRelativeVolume * 100;

                // Liters are liquid liters: the standard-gas mass divided by the liquid density,
                // scaled by 1000.
                case EMediumUnit.LITER:
                    return (this.m_fRhoStandardGas * a_fBaseValue) * 1000 / this.m_fRhoFluid;

                default:
                    throw new NotSupportedException(string.Format("Unknown or not supported unit {0}!", a_unit));
            }
        }

        /// <summary>
        /// Converts a value from a unit to target base value (cubic meter).
        /// </summary>
        public double convertFromUnitToCubicMeters(double a_fValue, EMediumUnit a_unit, double a_fRelativeVolume)
        {
            switch (a_unit)
            {
                case EMediumUnit.KILOGRAM:
                    return a_fValue / this.m_fRhoStandardGas;

                case EMediumUnit.CUBIC_METER:
                    return a_fValue;

                case EMediumUnit.CUBIC_FEET:
                    return a_fValue / 35.314667;

                case EMediumUnit.POUND:
                    return a_fValue / (this.m_fRhoStandardGas * 2.2046226);

                case EMediumUnit.PERCENT:
                    return a_fValue * a_fRelativeVolume / 100;

                case EMediumUnit.LITER:
                    return a_fValue * this.m_fRhoFluid / (this.m_fRhoStandardGas * 1000);

                default:
                    throw new NotSupportedException(string.Format("Unknown or not supported unit {0}!", a_unit));
            }
        }

        /// <summary>
        /// Gets the nominal capacity for a given volume.
        /// </summary>
        public double getCapacityNominalForVolume(double a_fVolume)
        {
            // Volume scales with the cube of the linear shrinkFactor; multiplying by rhoFluid /
            // rhoStandardGas turns liquid volume into the equivalent standard-gas volume. With the
            // default shrinkFactor of 0 the result is 0.
            return a_fVolume * Math.Pow(shrinkFactor, 3) * rhoFluid / rhoStandardGas;
        }

        /// <summary>
        /// Inits medium and calculates relevant parameters.
        /// </summary>
        public void init(CContainer a_container, CContainerSystem a_containerSystem)
        {
            // Without gas-column correction the measuring line is taken to hold the container gas.
            if (!this.isGasColumnCorrectionActive)
            {
                this.rhoMeasuringLine = this.rhoContainer;
            }

            // SAFE capacity works on the permissible volume, any other setting on the full volume.
            relativeVolume = a_containerSystem.nominalCapacity == ENominalCapacity.SAFE ? a_container.permissibleVolume : a_container.volume;
            relativeVolume *= Math.Pow(shrinkFactor, 3);

            if (usePressureData)
            {
                // Unless the user changed the reference end value, it is recomputed from density
                // and volume; otherwise the user value is converted back into cubic meters. NaN,
                // for example from 0/0, becomes 0.
                if ((mediumFlags & EMediumFlags.REFERENCE_END_VALUE_CHANGED) != EMediumFlags.REFERENCE_END_VALUE_CHANGED)
                {
                    referenceEndValue = double.IsNaN(this.rhoFluid * relativeVolume / rhoStandardGas) ? 0 : this.rhoFluid * relativeVolume / rhoStandardGas;
                }
                else
                {
                    referenceEndValue = double.IsNaN(this.convertFromUnitToCubicMeters(referenceEndValue, unit, relativeVolume)) ? 0 : this.convertFromUnitToCubicMeters(referenceEndValue, unit, relativeVolume);
                }

                double fPerpLenght = (a_containerSystem.nominalCapacity == ENominalCapacity.SAFE) ? a_container.permissibleHeight : a_container.staticColumn;
                fPerpLenght *= shrinkFactor;

                if ((mediumFlags & EMediumFlags.NOMINAL_CAPACITY_TYPE_CHANGED) == EMediumFlags.NOMINAL_CAPACITY_TYPE_CHANGED)
                {
                    // Only recomputed when the nominal-capacity type changed. The hydrostatic
                    // pressure uses g = 9.80665; the division by 100 sets the pressure unit.
                    demandedMaxDifferentialPressure = (fPerpLenght * (rhoFluid - rhoContainer) + a_container.measuringLineHeight *
                        (rhoFluid - rhoMeasuringLine) + a_container.staticColumn * (rhoContainer - rhoMeasuringLine)) * 9.80665 / 100;
                }

                // With pressure data the densities are solved backwards from the demanded range,
                // so rhoFluid must be set before rhoContainer, and rhoContainer before
                // rhoMeasuringLine.
                rhoFluid = referenceEndValue * rhoStandardGas / relativeVolume;
                rhoContainer = rhoFluid - (demandedMaxDifferentialPressure - demandedMinDifferentialPressure) * 100 / (fPerpLenght * 9.80665);
                rhoMeasuringLine = (a_container.staticColumn * rhoContainer + a_container.measuringLineHeight * rhoFluid - demandedMinDifferentialPressure * 100 / 9.80665) / (a_container.staticColumn + a_container.measuringLineHeight);
            }
            else
            {
                referenceEndValue = double.IsNaN(rhoFluid * relativeVolume / rhoStandardGas) ? 0 : rhoFluid * relativeVolume / rhoStandardGas;
            }

            // For vehicles the payload limits the fill: for example, 10000 kg payload, rhoFluid
            // 500 and volume 40 give 50 %, capped at the container's permissible limit.
            if (a_containerSystem.isVehicle && a_containerSystem.vehicleWeight != 0)
            {
                loadFillingLimit = 100 * a_containerSystem.maxPayload / (rhoFluid * a_container.volume * Math.Pow(shrinkFactor, 3));
                if (loadFillingLimit > a_container.permissibleFillingLimit)
                {
                    loadFillingLimit = a_container.permissibleFillingLimit;
                }
            }
            else
            {
                loadFillingLimit = a_container.permissibleFillingLimit;
            }

            // A user-set mixed density drives operatingFillingLimit; otherwise rhoMixed is derived
            // from the limit further below. The two branches round differently.
            if ((mediumFlags & EMediumFlags.MIXED_DENSITY_CHANGED) == EMediumFlags.MIXED_DENSITY_CHANGED)
            {
                if (a_containerSystem.nominalCapacity == ENominalCapacity.SAFE)
                {
                    operatingFillingLimit = Math.Round(100 * a_container.permissibleFillingLimit * rhoMixed / (rhoFluid * loadFillingLimit), MidpointRounding.ToEven);
                }
                else
                {
                    operatingFillingLimit = Math.Round(loadFillingLimit * rhoMixed / rhoFluid, MidpointRounding.AwayFromZero);
                }
            }

            // Under SAFE the operating limit is a percentage of the safe capacity, so it is capped
            // at 100; otherwise it is capped at the load limit.
            double fLimit = (a_containerSystem.nominalCapacity == ENominalCapacity.SAFE) ? 100 : loadFillingLimit;
            if (operatingFillingLimit > fLimit)
            {
                operatingFillingLimit = fLimit;
            }

            if ((mediumFlags & EMediumFlags.MIXED_DENSITY_CHANGED) != EMediumFlags.MIXED_DENSITY_CHANGED)
            {
                if (a_containerSystem.nominalCapacity == ENominalCapacity.SAFE)
                {
                    rhoMixed = rhoFluid * loadFillingLimit * operatingFillingLimit / (100 * a_container.permissibleFillingLimit);
                }
                else
                {
                    rhoMixed = operatingFillingLimit * rhoFluid / loadFillingLimit;
                }
            }

            maxCapacityNominal = double.IsNaN(getCapacityNominalForVolume(a_container.volume)) ? 0 : getCapacityNominalForVolume(a_container.volume);
            safeCapacityNominal = double.IsNaN(maxCapacityNominal * loadFillingLimit / 100) ? 0 : maxCapacityNominal * loadFillingLimit / 100;

            // default(ENominalCapacity) selects the max capacity as base; any other setting
            // selects the safe capacity.
            double fBase = (a_containerSystem.nominalCapacity == default(ENominalCapacity)) ? this.maxCapacityNominal : this.safeCapacityNominal;
            usableCapacityWork = double.IsNaN(fBase * operatingFillingLimit / 100) ? 0 : fBase * operatingFillingLimit / 100;

            // The minimum differential pressure is the value at level 0, rounded to a whole
            // number.
            minDifferentialPressure = Math.Round(a_containerSystem.calculateDifferentialPressure(0.0, a_container, this), MidpointRounding.AwayFromZero);

            double fLevel = a_container.staticColumn;
            if (a_containerSystem.nominalCapacity == ENominalCapacity.SAFE)
            {
                fLevel = a_container.getLevelForVolume(loadFillingLimit * a_container.volume / 100);
            }

            maxDifferentialPressure = a_containerSystem.calculateDifferentialPressure(fLevel, a_container, this);

            // With pressure data the computed range is clipped to the demanded range; without it,
            // the demanded range follows the computed one, with a floor of 0.
            if (usePressureData)
            {
                if (maxDifferentialPressure > demandedMaxDifferentialPressure)
                {
                    maxDifferentialPressure = demandedMaxDifferentialPressure;
                }

                if (minDifferentialPressure < demandedMinDifferentialPressure)
                {
                    minDifferentialPressure = demandedMinDifferentialPressure;
                }
            }
            else
            {
                demandedMaxDifferentialPressure = maxDifferentialPressure;
                demandedMinDifferentialPressure = minDifferentialPressure < 0 ? 0 : minDifferentialPressure;
            }
        }
    }
}
