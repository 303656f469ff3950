using System.Collections.Generic;
using System.ComponentModel;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// One axis of a graph, free of any GUI: the whole value extent (absolute), the visible window
    /// (current), the window setToDefault returns to (default), the scales that fit the window and
    /// the conversion between values and screen positions. axePropertyChanged names the property
    /// that changed.
    /// </summary>
    public interface IAxeCore
    {
        double currentPrecition { get; }
        bool isAnimated { get; set; }
        double scrollMax { get; }
        double absoluteMin { get; set; }
        double absoluteRange { get; set; }
        double absoluteMax { get; }
        double currentMin { get; set; }
        double currentRange { get; set; }
        double currentMax { get; }
        double defaultMin { get; set; }
        double defaultRange { get; set; }
        double minimumRange { get; set; }
        bool absoluteScaleValues { get; set; }
        IList<double> calculatedScales { get; }
        bool inverseScreenDirection { get; set; }
        string axeName { get; set; }
        string axeUnit { get; set; }
        int currentScalesCount { get; }
        int maxScalesCount { get; set; }

        double convertValueToScreenValue(double a_fValue, double a_fScreenExtend);
        double convertScreenValueToValue(double a_fScreenValue, double a_fScreenExtend);
        bool applyNewScaleListIfDifferent(IList<double> a_newScales);
        double calculateScale(int a_nMaxScales, double a_fRange, out int a_nFractionNr, out int a_nScalesCount);
        List<double> getScalesArray(int a_nScaleCount, double a_fMin, double a_fRange, double a_fIntervall);
        IList<double> getFractions();
        bool isFractionRecommended(double a_fScale, int a_nFractionNr);
        bool calculateCurrentScale(int a_nMaxValues, bool a_bApplyNewScales);
        int getCommaCountForValue(double a_fIntervall);
        int getCommaCountForScreenSize(double a_fScreenSize);
        string getFormatString(int a_nCommaCount);
        string getFixedFormatNumber(double a_fValue, string a_strFixedFormat);
        string getLongestFormatString(int a_nMaxValues);
        string getScaleNumberString(double a_fValue);
        string getMarkNumberString(double a_fValue, double a_fScreenSize);
        string getMaxLengthNumberString(double a_fValue, int a_nMaxValues);
        string getNumberStringWithFormat(double a_fValue, string a_strFormat);
        void setToDefault();
        IAxeCore clone();

        event PropertyChangedEventHandler axePropertyChanged;
    }

    /// <summary>
    /// Something drawn against an x and a y axis.
    /// </summary>
    public interface IAxeBound
    {
        IAxeCore xAxeCore { get; set; }
        IAxeCore yAxeCore { get; set; }
    }

    /// <summary>
    /// A plain pair of axes, for graph descriptions kept without a GUI.
    /// </summary>
    public class CAxeBound : IAxeBound
    {
        public IAxeCore xAxeCore { get; set; }
        public IAxeCore yAxeCore { get; set; }
    }

    public interface IValueTablePoint
    {
        double x { get; }
        double y { get; }
    }

    /// <summary>
    /// A graph whose data is a table of points.
    /// </summary>
    public interface IValueTableGraph : IAxeBound
    {
        int pointCount { get; }
        IValueTablePoint getPoint(int a_nIndex);
    }
}
