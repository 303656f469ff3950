/*
 * Wraps one user-database tank record for the tanks list, pairing it with a drawing of the tank
 * and display strings for volume, length, bottom shape and container type. Its commands delete the
 * record, send it to the device view, or replace it with the device view's current tank and then
 * reselect the result. The drawing is rebuilt whenever the record reports an angle change, and the
 * translated strings are rebuilt when the language changes. Online-mode changes from the tanks
 * service are relayed to bindings.
 */
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services;
using IXRIRIO.Trovis5007_TV4.Containers;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase.ViewModels
{
    public class CUserDatabaseTankInfoViewModel : CNotifyPropertyChangedObject
    {
        #region attributes

        private readonly IUserDatabaseTanksInfoTrovisViewService m_userDatabaseTanksInfoTrovisViewService;

        /// <summary>
        /// Backing field that lets TankImage's private setter raise change notifications when the
        /// angle handler rebuilds the drawing.
        /// </summary>
        private DrawingImage m_tankImage;

        private bool m_isSelected;

        #endregion attributes

        #region properties

        public ICommand DeleteCommand { get; }

        public String DisplayLength { get; private set; }

        public ICommand GetFromTrovisViewCommand { get; }

        public Boolean IsOnlineModeActive => m_userDatabaseTanksInfoTrovisViewService.isOnlineModeActive;

        public Boolean IsSelected
        {
            get
            {
                return this.m_isSelected;
            }
            set { this.setProperty(ref this.m_isSelected, value, nameof(this.IsSelected)); }
        }

        public ICommand MoveToTrovisViewCommand { get; }

        public DrawingImage TankImage
        {
            get
            {
                return this.m_tankImage;
            }
            private set
            {
                this.setProperty(ref this.m_tankImage, value, nameof(this.TankImage));
            }
        }

        public CUserDatabaseTankInfo TankInfo { get; }

        public String TranslatedBottomShape { get; private set; }

        public String TranslatedContainerType { get; private set; }

        /// <summary>
        /// Fixed at construction; a null flag is shown as false.
        /// </summary>
        public Boolean IsTransportVehicleDisplayedValue { get; }

        public String TotalVolumeDisplayedValue { get; private set; }

        #endregion properties

        #region constructors

        public CUserDatabaseTankInfoViewModel(IUserDatabaseService a_userDatabaseService, IUserDatabaseTanksInfoTrovisViewService a_userDatabaseTanksInfoTrovisViewService, CUserDatabaseTankInfo a_tankInfo, IViewModelSelection a_viewModelSelection)
        {
            this.TankInfo = a_tankInfo;
            // The drawing is built before any handler is attached, so the image exists from the
            // start.
            this.TankImage = new CContainerImageDrawing().CreateTankImage(this.TankInfo, true);
            this.IsTransportVehicleDisplayedValue = this.TankInfo.isTransportVehicle ?? false;

            this.m_userDatabaseTanksInfoTrovisViewService = a_userDatabaseTanksInfoTrovisViewService;
            this.DeleteCommand = new CRelayCommand(() => a_userDatabaseService.DeleteTankInfo(this.TankInfo), null);

            this.MoveToTrovisViewCommand = new CRelayCommand(() => a_userDatabaseTanksInfoTrovisViewService.SetCurrentTankInfo(this.TankInfo), null);

            this.GetFromTrovisViewCommand = new CRelayCommand(() => this.getFromTrovisViewCommandAction(a_userDatabaseService, a_userDatabaseTanksInfoTrovisViewService, a_viewModelSelection), null);

            // Only angle changes redraw; other record property changes leave the image as it is.
            this.TankInfo.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == nameof(this.TankInfo.angle))
                {
                    this.TankImage = new CContainerImageDrawing().CreateTankImage(this.TankInfo, true);
                }
            };

            CMediaResources.languageResourceManager.languageChangedEvent += (object sender, EventArgs e) =>
            {
                this.translateViewModel();
            };

            a_userDatabaseTanksInfoTrovisViewService.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == nameof(IUserDatabaseTrovisViewService.isOnlineModeActive)) { raisePropertyChangedEvent(nameof(IsOnlineModeActive)); }
            };

            // Display strings are filled once without notifications because nothing is bound yet;
            // language changes later refill them with notifications.
            this.translateViewModel(a_raisePropertyChangedEvents: false);
        }

        #endregion constructors

        #region methods

        /// <summary>
        /// Same flow as the medium wrapper: fetch the device view's current tank, ask the service
        /// to replace this record with it, and on success select the item holding the new record.
        /// </summary>
        private void getFromTrovisViewCommandAction(IUserDatabaseService a_userDatabaseService, IUserDatabaseTanksInfoTrovisViewService a_userDatabaseTanksInfoTrovisViewService, IViewModelSelection a_viewModelSelection)
        {
            CUserDatabaseTankInfo vTankInfo = a_userDatabaseTanksInfoTrovisViewService.GetCurrentTankInfo();
            Boolean vSuccess = a_userDatabaseService.ReplaceTankInfo(this.TankInfo, vTankInfo);
            if (vSuccess) { a_viewModelSelection.SelectViewModelOfItem(vTankInfo); }
        }

        private void translateViewModel(Boolean a_raisePropertyChangedEvents = true)
        {
            // The invariant N3 format gives three decimals with comma grouping, e.g. 1234.5
            // becomes "1,234.500"; null shows "--".
            this.TotalVolumeDisplayedValue = (this.TankInfo.totalVolume == null) ? "--" : String.Format(CultureInfo.InvariantCulture, "{0:N3}", this.TankInfo.totalVolume);

            // Ball tanks show "--" for both length and bottom shape. They skip the bottom-shape
            // switch, so an unlisted bottom shape does not throw for them.
            if (this.TankInfo.containerType == EContainerType.BALL)
            {
                this.TranslatedBottomShape = "--";
                this.DisplayLength = "--";
            }
            else
            {
                // Same invariant N3 format as the total volume, e.g. 2.5 becomes "2.500".
                this.DisplayLength = String.Format(CultureInfo.InvariantCulture, "{0:N3}", this.TankInfo.length);

                // Each listed shape maps to one resource key; any other value throws
                // NotSupportedException.
                switch (this.TankInfo.bottomShape)
                {
                    case EContainerBottomShape.BASKET_ARCH:
                    {
                        this.TranslatedBottomShape = CMediaResources.languageStrings["strBottom2"];
                        break;
                    }
                    case EContainerBottomShape.DISHED_END:
                    {
                        this.TranslatedBottomShape = CMediaResources.languageStrings["strBottom1"];
                        break;
                    }
                    case EContainerBottomShape.FLAT:
                    {
                        this.TranslatedBottomShape = CMediaResources.languageStrings["strBottom0"];
                        break;
                    }
                    case EContainerBottomShape.VIA_RADIUS:
                    {
                        this.TranslatedBottomShape = CMediaResources.languageStrings["strBottom4"];
                        break;
                    }
                    case EContainerBottomShape.VIA_RADIUS_FLANGING_RADIUS:
                    {
                        this.TranslatedBottomShape = CMediaResources.languageStrings["strBottom3"];
                        break;
                    }
                    case EContainerBottomShape.NONE:
                    {
                        this.TranslatedBottomShape = CMediaResources.languageStrings["strBottom5"];
                        break;
                    }
                    default:
                    {
                        throw new NotSupportedException(this.TankInfo.bottomShape.ToString());
                    }
                }
            }

            // Unlike the bottom shape, an unlisted container type falls back to the default tank
            // text instead of throwing.
            switch (this.TankInfo.containerType)
            {
                case EContainerType.BALL:
                {
                    this.TranslatedContainerType = CMediaResources.languageStrings["strBallTank"];
                    break;
                }
                case EContainerType.HORIZONTAL_CYLINDER:
                {
                    this.TranslatedContainerType = CMediaResources.languageStrings["strHorizontalTank"];
                    break;
                }
                case EContainerType.VERTICAL_CYLINDER:
                {
                    this.TranslatedContainerType = CMediaResources.languageStrings["strVerticalTank"];
                    break;
                }
                default:
                {
                    this.TranslatedContainerType = CMediaResources.languageStrings["strDefaultTank"];
                    break;
                }
            }

            // Only the two translated strings are announced, since only they come from language
            // resources; volume and length use the invariant culture.
            if (a_raisePropertyChangedEvents)
            {
                this.raisePropertyChangedEvent(nameof(this.TranslatedBottomShape));
                this.raisePropertyChangedEvent(nameof(this.TranslatedContainerType));
            }
        }

        #endregion methods
    }
}
