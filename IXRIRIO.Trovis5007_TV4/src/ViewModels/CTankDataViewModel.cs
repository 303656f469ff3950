/*
 * Holds one medium in one container system and exposes its minimum and maximum differential
 * pressure, rounded to two decimals, plus a validity flag. All of these raise change notifications
 * through setProperty. The constructor initialises the medium. ValidateMeasuringRange initialises
 * it again and compares its unrounded pressures with the measuring cell limits passed in. It
 * writes the result both to the medium's flags and to IsValid.
 */
using IXRIRIO.Common;
using IXRIRIO.StandardTrovis5007_TV4.Characteristics;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.StandardTrovisCommonSIF;
using System;

namespace IXRIRIO.Trovis5007_TV4.ViewModels
{
    internal class CTankDataViewModel : CNotifyPropertyChangedObject
    {
        private string m_identifier;
        private double m_maxValue;
        private CMedium m_medium;
        private CContainer m_container;
        private CContainerSystem m_containerSystem;
        private double m_minValue;
        private string m_warningText;
        private bool m_isValid = true;

        #region Properties
        public string Identifier
        {
            get { return m_identifier; }
            set { this.setProperty(ref m_identifier, value); }
        }

        public double MaxDifferentialPressure
        {
            get { return m_maxValue; }
            set { this.setProperty(ref m_maxValue, value); }
        }

        public double MinDifferentialPressure
        {
            get { return m_minValue; }
            set { this.setProperty(ref m_minValue, value); }
        }

        public bool IsValid
        {
            get { return m_isValid; }
            set { this.setProperty(ref m_isValid, value); }
        }

        public string WarningText
        {
            get { return m_warningText; }
            set { this.setProperty(ref m_warningText, value); }
        }
        #endregion

        /// <summary>
        /// The medium is initialised with the container and system before its pressures are read,
        /// and the references are kept for later validation.
        /// </summary>
        public CTankDataViewModel(CContainer a_container, CMedium a_mediumInfo, CContainerSystem a_containerSystem)
        {
            m_medium = a_mediumInfo;
            m_container = a_container;
            m_containerSystem = a_containerSystem;
            m_medium.init(a_container, a_containerSystem);
            MinDifferentialPressure = Math.Round(m_medium.minDifferentialPressure, 2);
            MaxDifferentialPressure = Math.Round(m_medium.maxDifferentialPressure, 2);
        }

        public void ValidateMeasuringRange(CFillingLevelEvaluationDialogViewModel.MeasuringCellInfo a_measuringCellInfo)
        {
            m_medium.init(m_container, m_containerSystem);
            // The checks use the unrounded pressures. With cell limits 0–500, a medium with
            // minimum 50 and maximum 420 is valid, while a maximum of 600 clears IsMaxDP100Valid
            // and therefore IsValid.
            m_medium.IsMinDP100Valid = a_measuringCellInfo.UpperLimit >= m_medium.minDifferentialPressure;
            m_medium.IsMaxDP100Valid = (a_measuringCellInfo.LowerLimit <= m_medium.maxDifferentialPressure) && (a_measuringCellInfo.UpperLimit >= m_medium.maxDifferentialPressure);
            // Here the rounding is to two decimals, the same as in the
            // constructor.
            MinDifferentialPressure = Math.Round(m_medium.minDifferentialPressure, 2);
            MaxDifferentialPressure = Math.Round(m_medium.maxDifferentialPressure, 2);
            // IsValid is true only when both medium flags hold, and it notifies the view through
            // setProperty.
            IsValid = m_medium.IsMinDP100Valid && m_medium.IsMaxDP100Valid;
        }
    }
}
