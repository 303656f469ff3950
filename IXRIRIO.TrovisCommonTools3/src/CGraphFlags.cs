using System;

namespace IXRIRIO.TrovisCommonTools3
{
	/// <summary>
	/// How a graph view is laid out; in the database a list of names separated by "|".
	/// </summary>
	[Flags]
	public enum TGraphViewFlags
	{
		None = 0,
		ShowScales = 0x0001,
		AspectRatio = 0x0002,
		SquareGraph = 0x0004,
		ShowGraphName = 0x0008,
		AbsoluteXValues = 0x0010,
		AbsoluteYValues = 0x0020,
		AutomaticScaling = 0x0040,
		DrawArrows = 0x0080,
		QuadraticScaling = 0x0100
	}

	/// <summary>
	/// How the data of a graph is shown and edited; in the database a list of names separated by "|".
	/// </summary>
	[Flags]
	public enum TGraphPresentationFlags
	{
		None = 0,
		ShowScales = 0x0001,
		ShowXGrid = 0x0002,
		ShowYGrid = 0x0004,
		GridLines_X = 0x0008,
		GridLines_Y = 0x0010,
		AxeHasUnit = 0x0020,
		Increasing = 0x0040,
		Decreasing = 0x0080,
		LinePlotsInsteadOfRects = 0x0100,
		LockXOfFirstPoint = 0x0200,
		LockXOfLastPoint = 0x0400,
		UniformDataDistribution = 0x0800
	}
}
