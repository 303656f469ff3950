using System;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestLogic.Descriptors
{
    /// <summary>
    /// How the diagram of a dynamic test report is laid out.
    /// </summary>
    [Flags]
    public enum TGraphViewFlags
    {
        None = 0,
        Header = 0x0001,
        LegendBox = 0x0002,
        FixedAspectRatio = 0x0004,
        Isotrope = 0x0008,
        AxeArrowsAlwaysVisible = 0x0010,
        UseAbsoluteScaleValue = 0x0020,
        UseAbsoluteScaleValueY = 0x0040
    }

    /// <summary>
    /// What the diagram of a dynamic test report shows besides its graphs.
    /// </summary>
    [Flags]
    public enum TGraphPresentationFlags
    {
        None = 0,
        ShowXAxis = 0x0001,
        ShowGridVerticalLines = 0x0002,
        ShowGridHorizontalLines = 0x0004,
        IgnoreIntersectionMarks = 0x0008
    }
}

// Namespaces the report diagram view opens; their types come with the test logic and wizard.
namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTest.Test { }
namespace IXRIRIO.TrovisCommonPositionerSIF.Wizard { }
namespace IXRIRIO.StandardBaseResourceManager { }
