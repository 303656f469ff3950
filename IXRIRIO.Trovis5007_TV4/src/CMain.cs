/*
 * Static entry points that the host calls with a flat list of tree items and application info.
 * Each one rebuilds container, characteristic, container-system and medium objects from
 * consecutive list entries through CMediaFactory. It then computes a value, writes derived values
 * back into the same list, or opens a modal WPF window. The factory calls take the list position
 * by reference and move it past what they read, so the order of the create calls decides which
 * slots belong to which object. Most update handlers treat slot 0 as the online-mode flag and act
 * only when it equals offline.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovis5007_TV4;
using System.Windows;
using System.ComponentModel;
using System.Globalization;

namespace IXRIRIO.Trovis5007_TV4
{
    ///<summary>The main class of the media. This class contains mostly static methods.</summary>
    public class CMain
    {
        #region Properties

        #endregion

        #region Methods

        //-ININT_BEGIN

        public static string determinePermissibleContainerLevelForVolume(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo)
        {
            // The first access to CStaticLanguage.rm runs its static constructor, which loads the
            // language XML and registers the manager with CMediaResources. The language is then
            // switched to the application's before any text is produced.
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            // Passed by reference to each factory call, which moves it past the entries it
            // consumes. After both calls it points at the requested volume used on the last line.
            int parameterCounter = 0;

            // Standard container will be used in case this function is executed during the containment creation. Then we do not have
            // container data yet. The same for the characteristic.
            StandardTrovis5007_TV4.Containers.CContainer container = CMediaFactory.createContainerFromData(a_parameters, ref parameterCounter, StandardTrovis5007_TV4.Containers.EKnownParameters.DIAMETER_HEIGHT);
            StandardTrovis5007_TV4.Characteristics.CCharacteristic characteristic = CMediaFactory.createCharacteristicFromData(a_parameters, ref parameterCounter);
            // Initialises the container from the characteristic's grid points. The validity check
            // and the level lookup below both run on this initialised state.
            container.init(characteristic.gridPoints);

            // When the rebuilt container is not valid, the result comes from fixed slots 6 and 11
            // instead of from the container geometry.
            if (!container.isValid)
            {
                // Worked example: slot 6 = 5000 gives 5 and slot 11 = 9000 gives 90, so the result
                // is 5 * 90 / 100 = 4.5, returned as "4.5".
                double exceedAllowance = a_parameters[6].doubleValue * 0.001;
                double overfillDevice = a_parameters[11].doubleValue * 0.01;
                double permissibleVolume = exceedAllowance * overfillDevice / 100;
                                
                // Invariant culture keeps the decimal separator a dot, so the returned string does
                // not depend on the current culture.
                return permissibleVolume.ToString(NumberFormatInfo.InvariantInfo);
            }

            // The volume is the entry right after those consumed by the two factory calls, and the
            // container converts it to a fill level.
            double permissibleLevel = container.getLevelForVolume(a_parameters[parameterCounter].doubleValue);
            return permissibleLevel.ToString(NumberFormatInfo.InvariantInfo);
        }

        ///<summary>Renders the container image.</summary>
        ///<param name="a_parameters">E3_FL540_1_TV4.dll,StdTransDrawContainer,4,...</param>
        public static void drawContainer(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo)
        {
            // Nothing is returned. The image reaches the caller only as the "guiElement"
            // additional value on the application info, with a margin of 5 on every side.
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
            System.Windows.Controls.Image containerImage = Containers.CContainerDrawing.drawContainerImage(a_parameters, a_applicationInfo);
            containerImage.Margin = new Thickness(5);
            a_applicationInfo.setAdditionalValue("guiElement", containerImage);
        }

        /// <summary>Needed for Container images.</summary>
        /// <param name="a_parameters"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperations"></param>
        public static CSimpleActionResult updateContainerData(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // Slot 0 holds the online mode. Any value other than offline returns false and leaves
            // the data untouched; otherwise the factory reads from slot 1 onward.
            int parameterCounter = 0;
            if (a_parameters[parameterCounter].intValue != (int)EOnlineMode.offline)
            {
                return false;
            }

            parameterCounter++;
            // The container handlers differ only in the enum value passed to CMediaFactory. This
            // one and updateContainerDataByDiameter both pass DIAMETER_HEIGHT.
            CMediaFactory.updateContainerData(a_parameters, a_applicationInfo, StandardTrovis5007_TV4.Containers.EKnownParameters.DIAMETER_HEIGHT, parameterCounter);
            return true;
        }

        /// <summary>
        /// Same offline guard as updateContainerData, and it also passes DIAMETER_HEIGHT.
        /// </summary>
        public static CSimpleActionResult updateContainerDataByDiameter(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            int parameterCounter = 0;
            if (a_parameters[parameterCounter].intValue != (int)EOnlineMode.offline)
            {
                return false;
            }

            parameterCounter++;
            CMediaFactory.updateContainerData(a_parameters, a_applicationInfo, StandardTrovis5007_TV4.Containers.EKnownParameters.DIAMETER_HEIGHT, parameterCounter);
            return true;
        }

        /// <summary>
        /// Same offline guard, passing HEIGHT to updateContainerData.
        /// </summary>
        public static CSimpleActionResult updateContainerDataByHeight(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            int parameterCounter = 0;
            if (a_parameters[parameterCounter].intValue != (int)EOnlineMode.offline)
            {
                return false;
            }

            parameterCounter++;
            CMediaFactory.updateContainerData(a_parameters, a_applicationInfo, StandardTrovis5007_TV4.Containers.EKnownParameters.HEIGHT, parameterCounter);
            return true;
        }

        /// <summary>
        /// Uses updateContainerDataByPermissibleValue with FILLING_LEVEL_CHANGED. The next two
        /// handlers pass HEIGHT_CHANGED and VOLUME_CHANGED to the same method.
        /// </summary>
        public static CSimpleActionResult updateContainerDataByPermissibleFillingLevel(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            int parameterCounter = 0;
            if (a_parameters[parameterCounter].intValue != (int)EOnlineMode.offline)
            {
                return false;
            }

            parameterCounter++;
            CMediaFactory.updateContainerDataByPermissibleValue(a_parameters, a_applicationInfo, StandardTrovis5007_TV4.Containers.EPermissibleParameter.FILLING_LEVEL_CHANGED, parameterCounter);
            return true;
        }

        public static CSimpleActionResult updateContainerDataByPermissibleHeight(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            int parameterCounter = 0;
            if (a_parameters[parameterCounter].intValue != (int)EOnlineMode.offline)
            {
                return false;
            }

            parameterCounter++;
            CMediaFactory.updateContainerDataByPermissibleValue(a_parameters, a_applicationInfo, StandardTrovis5007_TV4.Containers.EPermissibleParameter.HEIGHT_CHANGED, parameterCounter);
            return true;
        }

        public static CSimpleActionResult updateContainerDataByPermissibleVolume(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            int parameterCounter = 0;
            if (a_parameters[parameterCounter].intValue != (int)EOnlineMode.offline)
            {
                return false;
            }

            parameterCounter++;
            CMediaFactory.updateContainerDataByPermissibleValue(a_parameters, a_applicationInfo, StandardTrovis5007_TV4.Containers.EPermissibleParameter.VOLUME_CHANGED, parameterCounter);
            return true;
        }

        /// <summary>
        /// Same offline guard, passing VOLUME to updateContainerData.
        /// </summary>
        public static CSimpleActionResult updateContainerDataByVolume(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            int parameterCounter = 0;
            if (a_parameters[parameterCounter].intValue != (int)EOnlineMode.offline)
            {
                return false;
            }

            parameterCounter++;
            CMediaFactory.updateContainerData(a_parameters, a_applicationInfo, StandardTrovis5007_TV4.Containers.EKnownParameters.VOLUME, parameterCounter);
            return true;
        }

        /// <summary>
        /// The medium handlers use the same offline guard and start the factory at slot 1,
        /// differing only in the EMediumFlags value. This one passes NONE.
        /// </summary>
        public static CSimpleActionResult updateMediumData(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            int parameterCounter = 0;
            if (a_parameters[parameterCounter].intValue != (int)EOnlineMode.offline)
            {
                return false;
            }

            parameterCounter++;
            CMediaFactory.updateMediumData(a_parameters, a_applicationInfo, StandardTrovis5007_TV4.Media.EMediumFlags.NONE, parameterCounter);
            return true;
        }

        public static CSimpleActionResult updateMediumDataByReferenceEndValue(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            int parameterCounter = 0;
            if (a_parameters[parameterCounter].intValue != (int)EOnlineMode.offline)
            {
                return false;
            }

            parameterCounter++;
            CMediaFactory.updateMediumData(a_parameters, a_applicationInfo, StandardTrovis5007_TV4.Media.EMediumFlags.REFERENCE_END_VALUE_CHANGED, parameterCounter);
            return true;
        }

        public static CSimpleActionResult updateMediumDataByMixedDensity(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            int parameterCounter = 0;
            if (a_parameters[parameterCounter].intValue != (int)EOnlineMode.offline)
            {
                return false;
            }

            parameterCounter++;
            CMediaFactory.updateMediumData(a_parameters, a_applicationInfo, StandardTrovis5007_TV4.Media.EMediumFlags.MIXED_DENSITY_CHANGED, parameterCounter);
            return true;
        }

        public static CSimpleActionResult updateMediumDataByGasColumnCorrection(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            int parameterCounter = 0;
            if (a_parameters[parameterCounter].intValue != (int)EOnlineMode.offline)
            {
                return false;
            }

            parameterCounter++;
            CMediaFactory.updateMediumData(a_parameters, a_applicationInfo, StandardTrovis5007_TV4.Media.EMediumFlags.GAS_COLUMN_CORRECTION_CHANGED, parameterCounter);
            return true;
        }

        public static CSimpleActionResult updateMediumDataByNominalCapacityType(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            int parameterCounter = 0;
            if (a_parameters[parameterCounter].intValue != (int)EOnlineMode.offline)
            {
                return false;
            }

            parameterCounter++;
            CMediaFactory.updateMediumData(a_parameters, a_applicationInfo, StandardTrovis5007_TV4.Media.EMediumFlags.NOMINAL_CAPACITY_TYPE_CHANGED, parameterCounter);
            return true;
        }

        /// <summary>
        /// Opens the fill level table as a modal window. Unlike the update handlers, it has no
        /// online-mode slot and reads the objects starting at slot 0. It returns true whatever the
        /// dialog result.
        /// </summary>
        public static CSimpleEditActionResult showFillLevelTable(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
            int parameterCounter = 0;

            StandardTrovis5007_TV4.Containers.CContainer container = CMediaFactory.createContainerFromData(a_parameters, ref parameterCounter);
            StandardTrovis5007_TV4.Characteristics.CCharacteristic characteristic = CMediaFactory.createCharacteristicFromData(a_parameters, ref parameterCounter);
            StandardTrovis5007_TV4.Containers.CContainerSystem containerSystem = CMediaFactory.createContainerSystemFromData(a_parameters, ref parameterCounter);
            // The four create calls must stay in this order, because each one starts where the
            // previous one stopped. The medium is built with MIXED_DENSITY_CHANGED.
            StandardTrovis5007_TV4.Media.CMedium medium = CMediaFactory.createMediumFromData(a_parameters, ref parameterCounter, StandardTrovis5007_TV4.Media.EMediumFlags.MIXED_DENSITY_CHANGED);

            // The container is initialised from the characteristic's grid points before the medium
            // is initialised with it and the container system.
            container.init(characteristic.gridPoints);
            medium.init(container, containerSystem);

            // The container's permissible height is given to the window as its measuring range.
            double permissibleMeasuringRange = container.permissibleHeight;

            // Owned by the main window, so it stays above it and blocks it while the dialog is
            // open.
            CFillLevelTableWindow filLevelTableWindow = new CFillLevelTableWindow(container, medium, containerSystem, characteristic, permissibleMeasuringRange)
            {
                Owner = Application.Current.MainWindow,
                containerHs = container.measuringLineHeight,
            };
            // The dialog result is read and discarded.
            _ = filLevelTableWindow.ShowDialog().Value;
            return true;
        }

        /// <summary>
        /// Rebuilds and initialises all four objects, then writes their derived values back into
        /// the same parameter list. When slot 0 is not offline it returns true and changes nothing,
        /// whereas the single-field handlers return false in that case.
        /// </summary>
        public static CSimpleActionResult updateAllMediaData(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            int parameterCounter = 0;
            if (a_parameters[parameterCounter].intValue != (int)EOnlineMode.offline)
            {
                return true;
            }

            parameterCounter++;

            // Reading starts at slot 1, after the online-mode flag.
            StandardTrovis5007_TV4.Containers.CContainer container = CMediaFactory.createContainerFromData(a_parameters, ref parameterCounter);
            StandardTrovis5007_TV4.Characteristics.CCharacteristic characteristic = CMediaFactory.createCharacteristicFromData(a_parameters, ref parameterCounter);
            StandardTrovis5007_TV4.Containers.CContainerSystem containerSystem = CMediaFactory.createContainerSystemFromData(a_parameters, ref parameterCounter);
            StandardTrovis5007_TV4.Media.CMedium medium = CMediaFactory.createMediumFromData(a_parameters, ref parameterCounter, StandardTrovis5007_TV4.Media.EMediumFlags.NONE);

            // Initialisation order: first the container from the characteristic's grid points,
            // then the characteristic from the initialised container with 1000, then the medium
            // from the container and the container system.
            container.init(characteristic.gridPoints);
            characteristic.init(container, 1000);
            medium.init(container, containerSystem);

            // Reset to slot 1 so the extract calls walk the list from the same start, and in the
            // same object order, as the create calls above.
            parameterCounter = 0;
            parameterCounter++;
            CMediaFactory.extractDataFromContainer(container, a_parameters, ref parameterCounter);
            CMediaFactory.extractDataFromCharacteristic(characteristic, a_parameters, ref parameterCounter);
            CMediaFactory.extractDataFromContainerSystem(containerSystem, a_parameters, ref parameterCounter);
            CMediaFactory.extractDataFromMedium(medium, a_parameters, ref parameterCounter);

            return true;
        }

        //-ININT_END

        #endregion

        #region UserInterface Methods

        /// <summary>
        /// Used to validate Media Parameter
        /// </summary>
        /// <param name="a_parameters"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperations"></param>
        /// <returns></returns>
        public static CSimpleEditActionResult mediaParameterCheck(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // Without a WPF Application no dialog can be shown, so the check passes with true.
            if (System.Windows.Application.Current == null)
            {
                return true;
            }

            // A single blank parameter counts as nothing to check and passes.
            if (a_parameters.Count == 1 && string.IsNullOrWhiteSpace(a_parameters[0].Value))
            {
                return true;
            }
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            // Slot 0 selects the check mode. The percentage and absolute modes both open the same
            // overview window with the full parameter list.
            switch (a_parameters[0].intValue)
            {
                case (int)Check.CheckPercentage:
                case (int)Check.CheckAbsolute:
                    ViewModels.COverviewWindowViewModel overViewWindowViewModel = new ViewModels.COverviewWindowViewModel(a_applicationInfo, a_parameters);
                    Views.COverviewWindowView overViewWindow = new Views.COverviewWindowView(a_applicationInfo)
                    {
                        DataContext = overViewWindowViewModel,
                        Icon = System.Windows.Application.Current.MainWindow.Icon,
                        Owner = System.Windows.Application.Current.MainWindow
                    };
                    // When the view model raises OnClosing, the window closes itself, which ends
                    // ShowDialog.
                    overViewWindowViewModel.OnClosing += (s, e) => { overViewWindow.Close(); };
                    // The dialog's bool result becomes the edit result through its conversion from
                    // bool.
                    return overViewWindow.ShowDialog().Value;

                default:
                    // Any other mode shows the STR_MSG_6 error through the message box provider
                    // stored on the application info, and the check fails.
                    TV4Interfaces.IMessageBoxProvider messageBoxProvider = a_applicationInfo.getAdditionalValue("MessageBoxProvider") as TV4Interfaces.IMessageBoxProvider;
                    messageBoxProvider.Show(StandardTrovis5007_TV4.CMediaResources.languageStrings["STR_MSG_6"], a_applicationInfo.applicationTitle, TV4Interfaces.ProviderMessageBoxButtons.OK, TV4Interfaces.ProviderMessageBoxIcon.Error, TV4Interfaces.ProviderMessageBoxDefaultButton.Button1);
                    return false;
            }
        }

        /// <summary>
        /// Uses the same guards as mediaParameterCheck, but slot 0 chooses between two evaluation
        /// dialogs, and each dialog gets a new communication service.
        /// </summary>
        public static CSimpleEditActionResult ShowMeasuringRangeDialog(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            if (System.Windows.Application.Current == null)
            {
                return true;
            }

            if (a_parameters.Count == 1 && string.IsNullOrWhiteSpace(a_parameters[0].Value))
            {
                return true;
            }
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            switch (a_parameters[0].intValue)
            {
                case (int)Check.CheckPercentage:
                    // The using block disposes the communication service once the modal dialog has
                    // closed and its result has been taken.
                    using (TrovisLogic.Services.CTrovisCommunicationService trovisService = new TrovisLogic.Services.CTrovisCommunicationService(a_applicationInfo))
                    {
                        ViewModels.CFillingLevelEvaluationDialogViewModel overViewWindowViewModel = new ViewModels.CFillingLevelEvaluationDialogViewModel(trovisService, a_parameters);
                        Views.CFillingLevelEvaluationDialogView overViewWindow = new Views.CFillingLevelEvaluationDialogView()
                        {
                            DataContext = overViewWindowViewModel,
                            Icon = System.Windows.Application.Current.MainWindow.Icon,
                            Owner = System.Windows.Application.Current.MainWindow,
                        };
                        bool? dialogResult = overViewWindow.ShowDialog();
                        // A null dialog result gives a null edit result; true and false pass
                        // through unchanged.
                        return dialogResult.HasValue ? (CSimpleEditActionResult)dialogResult.Value : null;
                    }

                case (int)Check.CheckAbsolute:
                    using (TrovisLogic.Services.CTrovisCommunicationService trovisService = new TrovisLogic.Services.CTrovisCommunicationService(a_applicationInfo))
                    {
                        ViewModels.CDifferentialPressureEvaluationDialogViewModel overViewWindowViewModel = new ViewModels.CDifferentialPressureEvaluationDialogViewModel(trovisService, a_parameters);
                        Views.CDifferentialPressureEvaluationDialogView overViewWindow = new Views.CDifferentialPressureEvaluationDialogView()
                        {
                            DataContext = overViewWindowViewModel,
                            Icon = System.Windows.Application.Current.MainWindow.Icon,
                            Owner = System.Windows.Application.Current.MainWindow
                        };
                        bool? dialogResult = overViewWindow.ShowDialog();
                        return dialogResult.HasValue ? (CSimpleEditActionResult)dialogResult.Value : null;
                    }

                default:
                    // Unknown modes fail without showing a message.
                    return false;
            }
        }

        /// <summary>
        /// Recomputes the densities in slots 1, 3 and 5 from the other slots. In online mode it
        /// returns true and changes nothing.
        /// </summary>
        public static CSimpleEditActionResult DensityCorrection(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            if ((a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as TV4Interfaces.IApplicationRemoteControl).isOnlineMode)
            {
                return true;
            }

            // Slot 0 is passed as true when it equals offline, and slot 7 as true when it is 0.
            // Slots 8, 12 and 13 are cast to enums.
            StandardTrovis5007_TV4.Media.DensityCalculation.CDensityCalculation densityCalculation = new StandardTrovis5007_TV4.Media.DensityCalculation.CDensityCalculation(
                                                                              a_parameters[0].intValue == (int)EOnlineMode.offline,
                                                                              a_parameters[1].intValue, // LiquidDensity
                                                                              a_parameters[2].intValue, // LiquidTemperature
                                                                              a_parameters[3].intValue, // TankDensity
                                                                              a_parameters[4].intValue, // TankTemperature
                                                                              a_parameters[5].intValue, // MeasuringPipeDensity
                                                                              a_parameters[6].intValue, // MeasuringPipeTemperature
                                                                              a_parameters[7].intValue == 0,
                                                                             (StandardTrovis5007_TV4.Media.EDensityMedium)a_parameters[8].intValue, // IsWaterWaterVapour
                                                                              a_parameters[9].intValue, // LiquidPressure
                                                                              a_parameters[10].intValue, // TankPressure
                                                                              a_parameters[11].intValue, // MeasuringPipePressure
                                                                              (StandardTrovis5007_TV4.Media.EGasColumnCorrection)a_parameters[12].intValue,
                                                                              (StandardTrovis5007_TV4.Media.EGasColumnCorrection)a_parameters[13].intValue,
                                                                              a_parameters[14].intValue, // MeasuringPipeExceedValue
                                                                              a_parameters[15].intValue); // TopValues                                              

            densityCalculation.CalculateDensities();

            // Only the density slots are written back. Temperatures, pressures and all other slots
            // keep their input values.
            a_parameters[1].intValue = densityCalculation.LiquidDensity;
            a_parameters[3].intValue = densityCalculation.TankDensity;
            a_parameters[5].intValue = densityCalculation.MeasuringPipeDensity;

            return true;
        }
        #endregion
    }
}
