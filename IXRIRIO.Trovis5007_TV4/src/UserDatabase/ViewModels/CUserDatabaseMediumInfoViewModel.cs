/*
 * Wraps one user-database medium record for display in the media list. It turns the record's raw
 * values into display strings and converts the operating pressure into whichever unit the view
 * service currently holds. Its commands delete the record, send it to the device view, or
 * overwrite it with the device view's current medium. Unit, online-mode and language changes from
 * the services are relayed as property-change notifications so bindings refresh.
 */
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase.ViewModels
{
    public class CUserDatabaseMediumInfoViewModel : CNotifyPropertyChangedObject
    {
        #region attributes

        private readonly IUserDatabaseMediaInfoTrovisViewService m_userDatabaseMediaInfoTrovisViewService;

        private bool m_isSelected;

        #endregion attributes

        #region properties

        /// <summary>
        /// Computed on every read from the stored bar value and the current unit, so a unit change
        /// only needs to raise the notification.
        /// </summary>
        public String ConvertedOperatingPressure
        {
            get
            {
                Single vConvertedValue;
                switch (this.m_userDatabaseMediaInfoTrovisViewService.OperatingPressureUnit)
                {
                    case "mbar":
                    {
                        // Example: 2.5 bar gives 2500, shown as "2500"; the "0." pattern rounds to
                        // a whole number.
                        vConvertedValue = 1000 * (Single)this.MediumInfo.operatingPressure;
                        return vConvertedValue.ToString("0.");
                    }
                    case "bar":
                    {
                        // Bar keeps one decimal. The comma swap makes 2.5 read "2.5" even in
                        // comma-decimal cultures, matching the media filter's own comma-to-dot
                        // swap.
                        return this.MediumInfo.operatingPressure.ToString("0.0").Replace(',', '.');
                    }
                    case "kPa":
                    {
                        vConvertedValue = 100 * (Single)this.MediumInfo.operatingPressure;
                        return vConvertedValue.ToString("0.");
                    }
                    case "psi":
                    {
                        // Example: 2.5 bar × 14.50377 = 36.26, shown as "36".
                        vConvertedValue = 14.50377f * (Single)this.MediumInfo.operatingPressure;
                        return vConvertedValue.ToString("0.");
                    }
                    default:
                    {
                        // Any unit other than the four above throws, with the unit text as the
                        // message.
                        throw new NotSupportedException(m_userDatabaseMediaInfoTrovisViewService.OperatingPressureUnit);
                    }
                }
            }
        }

        public ICommand DeleteCommand { get; }

        public String FluidDensityCorrectionDisplayedValue { get; private set; }

        public ICommand GetFromTrovisViewCommand { get; }

        /// <summary>
        /// Read straight from the service; the PropertyChanged relay in the constructor tells
        /// bindings when it changes.
        /// </summary>
        public Boolean IsOnlineModeActive => m_userDatabaseMediaInfoTrovisViewService.isOnlineModeActive;

        public Boolean IsSelected
        {
            get
            {
                return this.m_isSelected;
            }
            set { this.setProperty(ref this.m_isSelected, value, nameof(this.IsSelected)); }
        }

        public String MediumForDensityCorrectionDisplayedValue { get; private set; }

        public CUserDatabaseMediumInfo MediumInfo { get; }

        public ICommand MoveToTrovisViewCommand { get; }

        public String OperatingFillingLimitDisplayedValue { get; private set; }

        public String TranslatedDensityCalculation { get; private set; }

        #endregion properties

        #region constructors

        public CUserDatabaseMediumInfoViewModel(IUserDatabaseService a_userDatabaseService, IUserDatabaseMediaInfoTrovisViewService a_userDatabaseMediaInfoTrovisViewService, CUserDatabaseMediumInfo a_gasInfo, IViewModelSelection a_viewModelSelection)
        {
            this.MediumInfo = a_gasInfo;
            m_userDatabaseMediaInfoTrovisViewService = a_userDatabaseMediaInfoTrovisViewService;

            // Deletion goes through the service, and the media list then drops this wrapper when
            // it receives the resulting Remove notification.
            this.DeleteCommand = new CRelayCommand(() => a_userDatabaseService.DeleteMediumInfo(this.MediumInfo), null);

            this.MoveToTrovisViewCommand = new CRelayCommand(() => this.m_userDatabaseMediaInfoTrovisViewService.SetCurrentMediumInfo(this.MediumInfo), null);

            this.GetFromTrovisViewCommand = new CRelayCommand(() => this.getFromTrovisViewCommandAction(a_userDatabaseService, m_userDatabaseMediaInfoTrovisViewService, a_viewModelSelection), null);

            this.m_userDatabaseMediaInfoTrovisViewService.OperatingPressureUnitChanged += (Object sender, EventArgs e) =>
            {
                raisePropertyChangedEvent(nameof(this.ConvertedOperatingPressure));
            };

            m_userDatabaseMediaInfoTrovisViewService.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == nameof(IUserDatabaseTrovisViewService.isOnlineModeActive)) { raisePropertyChangedEvent(nameof(IsOnlineModeActive)); }
            };

            CMediaResources.languageResourceManager.languageChangedEvent += (object sender, EventArgs e) =>
            {
                this.translateViewModel();
            };

            // Display strings are filled once at creation without notifications, since nothing is
            // bound yet; later language changes call it with notifications.
            this.translateViewModel(a_raisePropertyChangedEvents: false);
        }

        #endregion constructors

        #region methods

        /// <summary>
        /// Reads the device view's current medium and asks the service to replace this record with
        /// it. On success the media list swaps this wrapper for a new one, so selection is
        /// reapplied to the new record through the shared IViewModelSelection. On failure nothing
        /// else happens.
        /// </summary>
        private void getFromTrovisViewCommandAction(IUserDatabaseService a_userDatabaseService, IUserDatabaseMediaInfoTrovisViewService a_userDatabaseTanksInfoTrovisViewService, IViewModelSelection a_viewModelSelection)
        {
            CUserDatabaseMediumInfo vMediumInfo = this.m_userDatabaseMediaInfoTrovisViewService.GetCurrentMediumInfo();
            Boolean vSuccess = a_userDatabaseService.ReplaceMediumInfo(this.MediumInfo, vMediumInfo);
            if (vSuccess) { a_viewModelSelection.SelectViewModelOfItem(vMediumInfo); }
        }

        private void translateViewModel(Boolean a_raisePropertyChangedEvents = true)
        {
            // The raw value 255 is shown as "--"; any other value is shown by its ToString text.
            this.MediumForDensityCorrectionDisplayedValue = (int)this.MediumInfo.mediumForDensityCorrection == 255 ? "--" : this.MediumInfo.mediumForDensityCorrection.ToString();

            // Only MANUAL density shows the stored number, with a dot as decimal separator; both
            // automatic modes show "AUTO".
            this.FluidDensityCorrectionDisplayedValue = (this.MediumInfo.densityCalculation == EDensityCalculation.MANUAL) ? this.MediumInfo.fluidDensity.ToString().Replace(',', '.') : "AUTO";

            // Null shows "--". Otherwise the percent format multiplies by 100, e.g. 0.855 becomes
            // "85.5%" and 0.9 becomes "90%".
            this.OperatingFillingLimitDisplayedValue = (this.MediumInfo.operatingFillingLimit == null) ? "--" : this.MediumInfo.operatingFillingLimit.Value.ToString("#0.##%", CultureInfo.InvariantCulture);

            // An unknown calculation mode throws, which also aborts construction of the wrapper.
            switch (MediumInfo.densityCalculation)
            {
                case EDensityCalculation.AUTOMATIC_AT_OPERATING_PRESSURE:
                {
                    this.TranslatedDensityCalculation = CMediaResources.languageStrings["EDensityCalculation.AUTOMATIC_AT_OPERATING_PRESSURE"];
                    break;
                }
                case EDensityCalculation.AUTOMATIC_WITH_PRESSURE_SENSOR:
                {
                    this.TranslatedDensityCalculation = CMediaResources.languageStrings["EDensityCalculation.AUTOMATIC_WITH_PRESSURE_SENSOR"];
                    break;
                }
                case EDensityCalculation.MANUAL:
                {
                    this.TranslatedDensityCalculation = CMediaResources.languageStrings["EDensityCalculation.MANUAL"];
                    break;
                }
                default:
                {
                    throw new NotSupportedException(this.MediumInfo.densityCalculation.ToString());
                }
            }

            // Only the translated mode is announced, since the other three strings use no language
            // resources.
            if (a_raisePropertyChangedEvents)
            {
                this.raisePropertyChangedEvent(nameof(this.TranslatedDensityCalculation));
            }
        }

        #endregion methods
    }
}
