using IXRIRIO.IGfAllBase;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// What a graph view needs of its SIF data core: title, comment, grids and shade marks.
    /// </summary>
    public interface IIGf_DataCoreBase
    {
        string title { get; }
        string comment { get; }
        bool isLegendVisible { get; }
        bool isValueTableVisible { get; }
        CGridInfo[] gridInfos { get; }
        CShadeMarkInfo[] shadeMarkInfos { get; }
    }

    /// <summary>
    /// The graph view of a SIF, called back by its data core when the data core's content changed.
    /// </summary>
    public interface IIGf_GUI_SIFBase : IfSIF4GUI
    {
        bool isVisible { get; }
        void updateValueTable();
        void updateShadeMarks();
        void updateTitleAndComment();
        void onLanguageChanged();
    }

    /// <summary>
    /// A data core of point/line graphs against one x axis and one or more y axes.
    /// </summary>
    public interface ILineXYSIF_DataCore : IIGf_DataCoreBase
    {
        CPointLineGraphInfo[] graphInfos { get; }
        CPureAxeCore xAxePureCore { get; }
        CPureAxeCore[] yAxesPureCores { get; }
        bool isEditGraphPropertiesPossible { get; }
    }

    public interface ILineXYSIF_GUI : IIGf_GUI_SIFBase
    {
        void zoomXAxeToContent();
    }
}
