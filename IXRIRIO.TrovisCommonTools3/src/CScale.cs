using System;
using System.Collections.Generic;

namespace IXRIRIO.TrovisCommonTools3
{
	/// <summary>
	/// Scales of a value range.
	/// </summary>
	public static class CScale
	{
		/// <summary>
		/// Evenly spaced scale values that cover a_fMin to a_fMax with at most about a_nMaxCount
		/// steps; a step is one of a_fSteps times a power of ten, the smallest that is large enough
		/// (e.g. 0..100 with 8 steps and {0.1, 0.125, 0.2, 0.25, 0.5, 1} gives a step of 20:
		/// 0, 20, ..., 100). a_strFormat is the number format that writes the step exactly ("0",
		/// "0.0", "0.125" needs "0.000").
		/// </summary>
		public static double[] calculateScale(double a_fMin, double a_fMax, int a_nMaxCount, double a_fEpsilon, double[] a_fSteps, out string a_strFormat)
		{
			double fRange = Math.Max(a_fMax - a_fMin, a_fEpsilon);
			double fRawStep = fRange / a_nMaxCount;
			double fDecade = Math.Pow(10.0, Math.Ceiling(Math.Log10(fRawStep)));
			double fStep = fDecade;
			foreach (double fFactor in a_fSteps)
			{
				if (fFactor * fDecade >= fRawStep - a_fEpsilon)
				{
					fStep = fFactor * fDecade;
					break;
				}
			}

			int nDecimals = 0;
			while (nDecimals < 10 && Math.Abs(fStep * Math.Pow(10.0, nDecimals) - Math.Round(fStep * Math.Pow(10.0, nDecimals))) > a_fEpsilon)
				nDecimals++;
			a_strFormat = nDecimals == 0 ? "0" : "0." + new string('0', nDecimals);

			List<double> scale = new List<double>();
			double fFirst = Math.Floor(a_fMin / fStep + a_fEpsilon) * fStep;
			double fLast = Math.Ceiling(a_fMax / fStep - a_fEpsilon) * fStep;
			for (int i = 0; fFirst + i * fStep <= fLast + a_fEpsilon; i++)
				scale.Add(Math.Round(fFirst + i * fStep, nDecimals));
			return scale.ToArray();
		}
	}
}
