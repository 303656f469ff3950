/*
 * Backs an overview window that shows either a tank configuration or a flow configuration, read
 * from a flat parameter list. It then checks that configuration against the measuring cell range
 * read from the device. The constructor walks the list with one running index: first shared
 * fields, then a block of range triples, then mode-specific data for standard mode (a tank drawing
 * plus eight media) or basic mode (one medium with minimum and maximum differential pressure).
 * LoadedCommand subscribes to the communication adapter and starts one asynchronous read of the
 * cell range. Its result or error runs ValidateMeasuringRange, which sets validity flags and
 * texts. ClosingCommand disposes the adapter at once or, while a read is pending, leaves the close
 * to the result handler.
 */
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.Characteristics;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.Trovis5007_TV4.Containers;
using IXRIRIO.Trovis5007_TV4.Views;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIRIO.Trovis5007_TV4.ViewModels
{
    public class COverviewWindowViewModel : CNotifyPropertyChangedObject
    {
        public COverviewWindowViewModel(IApplicationInfo a_applicationInfo, IList<ITreeItem> a_parameters) : base()
        {
            // The additional value is cast directly, so it must implement
            // IEasyCommunicationAdapter or the constructor throws.
            m_communication = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");

            ClosingCommand = new CRelayCommand<object>(ClosingCommandAction);
            LoadedCommand = new CRelayCommand<object>(LoadedCommandAction);

            MeasuringRangeWarningText = CMediaResources.languageStrings["strOverviewErrorCell"];
            InfoText = CMediaResources.languageStrings["strOverviewWarning"];

            // Fixed header: index 0 is the mode, 1 the bargraph label (shown with a trailing
            // colon), 2 the bargraph value, 3 the tag name, 4 the id used to read the cell range,
            // and 5 the count N of range entries.
            int index = 0;
            int overviewMode = a_parameters[index].intValue;
            index++;
            OptionBargraphText = a_parameters[index].Value + ":";
            index++;
            OptionBargraphValue = a_parameters[index].Value;
            index++;
            TAGName = a_parameters[index].Value;
            index++;
            m_cellRangeSspID = a_parameters[index].Value;
            index++;

            int numMIntValuesInfos = a_parameters[index].intValue;
            index++;
            // Each entry takes three consecutive items (range, lower, upper), so with N = 2 the
            // entries span indices 6 to 11 and mode data starts at index 12.
            for (int i = 0; i < numMIntValuesInfos; i++)
            {
                m_measuringRangeInfos.Add(new MeasuringRangeInfo()
                {
                    MeasuringRange = a_parameters[index].intValue,
                    LowerLimit = a_parameters[index + 1].intValue,
                    UpperLimit = a_parameters[index + 2].intValue
                });
                index += 3;
            }

            // Any mode other than 0 or 1 throws NotSupportedException after the shared header has
            // been read.
            switch (overviewMode)
            {
                case 0: //Standard mode
                    {
                        CContainerDrawing drawing = new CContainerDrawing(Application.Current?.MainWindow)
                        {
                            isOverview = true,
                        };

                        TAGText = CMediaResources.languageStrings["strOverviewTAG"];

                        // These initial limits are replaced by ValidateMeasuringRange once the
                        // cell range read succeeds or fails.
                        MaxDPLowerLimit = a_parameters[index].doubleValue;
                        index++;
                        MaxDPUpperLimit = a_parameters[index].doubleValue;
                        index++;
                        // bMCN is true when the item's integer value is 0.
                        drawing.bMCN = a_parameters[index].intValue == 0;
                        index++;

                        // Both factory calls take the index by reference and advance it past what
                        // they consume. The container must therefore be read before the
                        // characteristic, and later items start wherever the factories stop.
                        CContainer container = CMediaFactory.createContainerFromData(a_parameters, ref index);
                        CCharacteristic characteristic = CMediaFactory.createCharacteristicFromData(a_parameters, ref index);
                        // The container is initialised first, because the characteristic is then
                        // initialised against it, with 1000 as the second argument.
                        container.init();
                        characteristic.init(container, 1000);

                        drawing.type = container.type;
                        drawing.bottom = container.bottomShape;
                        drawing.D = container.diameter;
                        drawing.L = container.height;
                        drawing.Hmark = container.permissibleHeight;
                        drawing.angle = container.angle;
                        // Averages the radius of all container-end parts. A container without such
                        // parts gets radius 0, which avoids Average on an empty sequence, since
                        // that throws.
                        if (container.parts.Any(item => item is CContainerEnd))
                            drawing.radius = container.parts.Where(part => part is CContainerEnd).Select(part => ((CContainerEnd)part).radius).Average();
                        else
                            drawing.radius = 0.0;
                        drawing.fillingLimit = container.permissibleFillingLimit;
                        // Each limit uses two items: an active flag (1 means active) and a value
                        // in thousandths of the volume. A value of 850 gives the level at 0.85 of
                        // the container volume and the label "<flag item name> = 85 <unit>",
                        // because the text divides by 10.
                        drawing.isLimit1Active = a_parameters[index].intValue == 1;
                        index++;
                        drawing.limit1 = container.getLevelForVolume(container.volume * a_parameters[index].doubleValue / 1000.0);
                        drawing.textLimit1 = string.Format("{0} = {1} {2}", a_parameters[index - 1].name, a_parameters[index].doubleValue / 10.0, a_parameters[index].unit);
                        index++;
                        drawing.isLimit2Active = a_parameters[index].intValue == 1;
                        index++;
                        drawing.limit2 = container.getLevelForVolume(container.volume * a_parameters[index].doubleValue / 1000.0);
                        drawing.textLimit2 = string.Format("{0} = {1} {2}", a_parameters[index - 1].name, a_parameters[index].doubleValue / 10.0, a_parameters[index].unit);
                        index++;

                        // Grid points go to the drawing as (level, volume) pairs, in the
                        // characteristic's order.
                        drawing.gridPoints = characteristic.gridPoints.Count;
                        drawing.characteristic = new List<Point>(characteristic.gridPoints.Count);
                        foreach (CGridPoint gridPoint in characteristic.gridPoints)
                        {
                            drawing.characteristic.Add(new Point(gridPoint.level, gridPoint.volume));
                        }

                        ContainerDrawing = drawing.createTankDrawing();

                        // Exactly eight media follow, and each factory call advances the index
                        // past one medium.
                        var numMediums = 8;
                        for (int i = 0; i < numMediums; i++)
                        {
                            CMedium medium = CMediaFactory.createMediumFromData(a_parameters, ref index);
                            this.MediumData.Add(medium);
                        }

                        IsModeStandard = true;
                    }
                    break;
                case 1: //Basic mode
                    {
                        // Basic mode reads five items in order: medium name, conversion unit code,
                        // unit text, MinDP and MaxDP.
                        TAGText = CMediaResources.languageStrings["strOverviewFlowTAG"];
                        MediumName = a_parameters[index].Value;
                        index++;
                        ConvertionUnit = a_parameters[index].intValue;
                        index++;
                        MediumUnit = a_parameters[index].Value;
                        index++;
                        MinDP = a_parameters[index].doubleValue;
                        index++;
                        MaxDP = a_parameters[index].doubleValue;
                        index++;

                        // Invariant culture with "0.##" gives a dot as separator and at most two
                        // decimals. With unit code 6 and MinDP 50 the text is "50" followed by a
                        // space and the unit text.
                        MinDPText = $"{ConvertMbarToUnit(MinDP).ToString("0.##", CultureInfo.InvariantCulture)} {MediumUnit}";
                        MaxDPText = $"{ConvertMbarToUnit(MaxDP).ToString("0.##", CultureInfo.InvariantCulture)} {MediumUnit}";

                        IsModeBasic = true;
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        #region Properties
        /// <summary>
        /// This is get-only but assigned in the constructor in basic mode. In standard mode it
        /// stays 6, so ConvertMbarToUnit returns values unchanged there.
        /// </summary>
        public int ConvertionUnit { get; } = 6;
        public string AdjustableSpanValue { get; set; }
        public System.Windows.Media.Drawing ContainerDrawing { get; }
        public double MaxDP { get; }
        public double MaxDPLowerLimit { get; private set; }
        public string MaxDPText { get; set; }
        public double MaxDPUpperLimit { get; private set; }
        public string MediumName { get; set; }
        public ObservableCollection<IListMedium> MediumData { get; } = new ObservableCollection<IListMedium>();
        public string MediumUnit { get; set; } = "mbar";
        public double MinDP { get; }
        public string MinDPText { get; set; }
        public string InfoText { get; set; }
        /// <summary>
        /// These validity flags start true. They are plain auto-properties that raise no
        /// notification, so the view sees new values only through the explicit
        /// raisePropertyChangedEvent calls in ValidateMeasuringRange.
        /// </summary>
        public bool IsMeasuringCellValid { get; set; } = true;
        public bool IsMeasuringMaxRangeValid { get; set; } = true;
        public bool IsMeasuringMinRangeValid { get; set; } = true;
        public bool IsMeasuringRangeValid { get; set; } = true;
        public bool IsModeBasic { get; }
        public bool IsModeStandard { get; }
        /// <summary>
        /// True from the start of a read until its result or error arrives; ClosingCommandAction
        /// uses it to defer teardown.
        /// </summary>
        public bool IsReadCommandInQueue { get; private set; } = false;
        public string MeasuringRangeValue { get; set; }
        public string MeasuringRangeWarningText { get; set; }
        public string OptionBargraphValue { get; set; }
        public string OptionBargraphText { get; set; }
        public string TAGName { get; set; }
        public string TAGText { get; set; }
        public ICommand ClosingCommand { get; }
        public ICommand LoadedCommand { get; }
        #endregion

        public event EventHandler OnClosing;
        #region private
        /// <summary>
        /// Limits the cell allows for one measuring range value, filled from the constructor's
        /// triples. LowerLimit is a double and UpperLimit an int, but both come from integer items.
        /// </summary>
        private class MeasuringRangeInfo
        {
            internal int MeasuringRange { get; set; }
            internal double LowerLimit { get; set; }
            internal int UpperLimit { get; set; }
        }

        /// <summary>
        /// Holds the last cell range reported by a successful read. It stays 0 until one arrives,
        /// and that is the value the error handler validates.
        /// </summary>
        private int m_cellRange;
        /// <summary>
        /// Identifier passed to readAsync in LoadedCommandAction.
        /// </summary>
        public string m_cellRangeSspID;
        private IEasyCommunicationAdapter m_communication;
        /// <summary>
        /// Set by ClosingCommandAction; it tells both result handlers to raise OnClosing instead of
        /// validating.
        /// </summary>
        private bool m_isClosing;
        private IList<MeasuringRangeInfo> m_measuringRangeInfos = new List<MeasuringRangeInfo>();

        /// <summary>
        /// On a read error the last known cell range is validated. With no earlier success, 0 is
        /// looked up among the range entries.
        /// </summary>
        private void Communication_errorResultEvent(object a_sender, IErrorEventArg a_eventArgs)
        {
            IsReadCommandInQueue = false;
            if (m_isClosing)
            {
                // Closing was requested while this read was pending, so the window is told to
                // close now and no validation runs.
                OnClosing(this, new EventArgs());
                return;
            }
            ValidateMeasuringRange(m_cellRange);
        }

        private void Communication_readAsyncResultEvent(object a_sender, IReadItemEventArg a_readEventArgs)
        {
            IsReadCommandInQueue = false;
            if (m_isClosing)
            {
                OnClosing(this, new EventArgs());
                return;
            }
            m_cellRange = a_readEventArgs.intValue;
            ValidateMeasuringRange(m_cellRange);
        }

        /// <summary>
        /// With a read pending, only the flag is set and the result handler finishes the close.
        /// Otherwise the handlers are detached, the invoke object is cleared and the adapter is
        /// disposed, without raising OnClosing.
        /// </summary>
        private void ClosingCommandAction(object a_object)
        {
            m_isClosing = true;
            if (IsReadCommandInQueue)
                return;
            m_communication.readAsyncResultEvent -= Communication_readAsyncResultEvent;
            m_communication.errorResultEvent -= Communication_errorResultEvent;
            m_communication.invokeObject = null;
            m_communication.Dispose();
        }

        private void LoadedCommandAction(object a_object)
        {
            // The parameter must be the overview view, because it is also cast to
            // CWPFInvokeWrapper and used as the adapter's invoke object.
            COverviewWindowView overview = (COverviewWindowView)a_object;
            m_communication.invokeObject = (CWPFInvokeWrapper)overview;

            //subscribe events
            m_communication.readAsyncResultEvent += Communication_readAsyncResultEvent;
            m_communication.errorResultEvent += Communication_errorResultEvent;

            // The flag is set before readAsync, so a close requested in the meantime waits for the
            // result.
            IsReadCommandInQueue = true;
            m_communication.readAsync(m_cellRangeSspID);
        }

        /// <summary>
        /// Looks up the first entry whose range equals the read value. Without a match the cell is
        /// marked invalid and the span becomes 0 to the read value: a read of 500 with no entry
        /// gives the span 0–500 and the cell-range warning.
        /// </summary>
        private void ValidateMeasuringRange(int a_measuringRange)
        {
            var measurementInfo = m_measuringRangeInfos.FirstOrDefault(item => item.MeasuringRange == a_measuringRange);
            if (measurementInfo == null)
            {
                IsMeasuringCellValid = false;
                MaxDPLowerLimit = 0;
                MaxDPUpperLimit = a_measuringRange;
            }
            else
            {
                MaxDPLowerLimit = measurementInfo.LowerLimit;
                MaxDPUpperLimit = measurementInfo.UpperLimit;

            }
            // Both texts use the same number format as the basic-mode texts and are pushed to the
            // view explicitly.
            MeasuringRangeValue = $"{ConvertMbarToUnit(a_measuringRange).ToString("0.##", CultureInfo.InvariantCulture)} {MediumUnit}";
            AdjustableSpanValue = $"{ConvertMbarToUnit(MaxDPLowerLimit).ToString("0.##", CultureInfo.InvariantCulture)} - {ConvertMbarToUnit(MaxDPUpperLimit).ToString("0.##", CultureInfo.InvariantCulture)} {MediumUnit}";
            raisePropertyChangedEvent("MeasuringRangeValue");
            raisePropertyChangedEvent("AdjustableSpanValue");

            if (IsModeBasic)
            {
                // MaxDP must lie inside the span, and MinDP must not exceed its upper limit. With
                // span 0–500, MaxDP 400 and MinDP 50 pass both checks, while MaxDP 600 fails the
                // first.
                IsMeasuringMaxRangeValid = (MaxDPLowerLimit <= MaxDP) && (MaxDPUpperLimit >= MaxDP);
                IsMeasuringMinRangeValid = (MinDP <= MaxDPUpperLimit);
                IsMeasuringRangeValid = IsMeasuringMaxRangeValid && IsMeasuringMinRangeValid;
            }
            else if (IsModeStandard)
            {
                // Each medium is checked against the span and keeps its own result; any failing
                // medium clears all three range flags.
                foreach (IListMedium medium in MediumData)
                {
                    medium.IsMinDP100Valid = (medium.minDifferentialPressure <= MaxDPUpperLimit);
                    medium.IsMaxDP100Valid = (MaxDPLowerLimit <= medium.maxDifferentialPressure) && (MaxDPUpperLimit >= medium.maxDifferentialPressure);

                    if (!medium.IsMinDP100Valid || !medium.IsMaxDP100Valid)
                    {
                        IsMeasuringMaxRangeValid = false;
                        IsMeasuringMinRangeValid = false;
                        IsMeasuringRangeValid = false;
                    }
                }
            }

            // An unknown cell range overrides the mode checks and clears all range flags.
            if (!IsMeasuringCellValid)
            {
                MeasuringRangeWarningText = CMediaResources.languageStrings["strCellRangeError"];
                IsMeasuringMaxRangeValid = false;
                IsMeasuringMinRangeValid = false;
                IsMeasuringRangeValid = false;
                raisePropertyChangedEvent("MeasuringRangeWarningText");
            }

            // InfoText keeps the warning set in the constructor unless a range check failed.
            if (!IsMeasuringRangeValid)
            {
                InfoText = CMediaResources.languageStrings["strOverviewError"];
            }
            raisePropertyChangedEvent("InfoText");
            raisePropertyChangedEvent("IsMeasuringCellValid");
            raisePropertyChangedEvent("IsMeasuringMaxRangeValid");
            raisePropertyChangedEvent("IsMeasuringMinRangeValid");
            raisePropertyChangedEvent("IsMeasuringRangeValid");
        }

        /// <summary>
        /// Code 6 returns the value unchanged, codes 7 to 13 each multiply by a fixed factor, and
        /// any other code only rounds to two decimals.
        /// </summary>
        private double ConvertMbarToUnit(double a_value)
        {
            switch (ConvertionUnit)
            {
                case 6:
                    return a_value;
                case 7:
                    return a_value * 0.001;
                case 8:
                    return a_value * 0.1;
                case 9:
                    return a_value * 0.01450377d;
                case 10:
                    return a_value * 10.19716213;
                case 11:
                    return a_value * 1.019716213;
                case 12:
                    return a_value * 0.01019716213;
                case 13:
                    return a_value * 0.401463076d;
                default:
                    return (Math.Round(a_value, 2));
            }
        }
        #endregion
    }
}
