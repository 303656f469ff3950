using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// The container as the device describes it: shape and dimensions, the mark height, the
    /// reference (maximum or safe contents) with its volume limit, and the characteristic of 16
    /// points (height, volume) from which every filling height and volume is interpolated.
    /// </summary>
    internal class CContainer
    {
        /// <summary>
        /// Number of points of the characteristic.
        /// </summary>
        internal const int CHARACTERISTIC_POINTS = 16;

        internal TContainerType Type { get; set; }
        internal TContainerBottom Bottom { get; set; }
        internal double Diameter { get; set; }
        internal double Length { get; set; }
        internal double Angle { get; set; }
        internal double Radius { get; set; }
        /// <summary>
        /// Container volume.
        /// </summary>
        internal double V { get; set; }
        /// <summary>
        /// Mark height: the filling height of the safe contents.
        /// </summary>
        internal double Hmark { get; set; }
        internal TContainerReferenceVolumeRate reference { get; set; }
        /// <summary>
        /// Permissible filling of the container in percent of its volume.
        /// </summary>
        internal double limitVolumeInPercent { get; set; }
        /// <summary>
        /// Characteristic: row i holds the height [i, 0] and the volume [i, 1] of point i + 1,
        /// rising; the last point is the full container.
        /// </summary>
        internal double[,] Line { get; private set; } = new double[CHARACTERISTIC_POINTS, 2];

        /// <summary>
        /// Reads the container's items: the height (written only), type, bottom, diameter, length,
        /// angle, radius R, radius r and the locked size (both kept for the device, unused here),
        /// volume, mark height, reference, volume limit, the volume at the mark height (written
        /// only), then the 16 points of the characteristic as height and volume pairs; 46 items.
        /// </summary>
        internal virtual void extractData(IList<ITreeItem> a_params, ref Int32 a_nOffset)
        {
            a_nOffset++;
            Type = (TContainerType)a_params[a_nOffset].intValue; a_nOffset++;
            Bottom = (TContainerBottom)a_params[a_nOffset].intValue; a_nOffset++;
            Diameter = a_params[a_nOffset].doubleValue; a_nOffset++;
            Length = a_params[a_nOffset].doubleValue; a_nOffset++;
            Angle = a_params[a_nOffset].doubleValue; a_nOffset++;
            Radius = a_params[a_nOffset].doubleValue; a_nOffset++;
            a_nOffset += 2;
            V = a_params[a_nOffset].doubleValue; a_nOffset++;
            Hmark = a_params[a_nOffset].doubleValue; a_nOffset++;
            reference = (TContainerReferenceVolumeRate)a_params[a_nOffset].intValue; a_nOffset++;
            limitVolumeInPercent = a_params[a_nOffset].doubleValue; a_nOffset++;
            a_nOffset++;
            for (int i = 0; i < CHARACTERISTIC_POINTS; i++)
            {
                Line[i, 0] = a_params[a_nOffset].doubleValue; a_nOffset++;
                Line[i, 1] = a_params[a_nOffset].doubleValue; a_nOffset++;
            }
        }

        /// <summary>
        /// Writes the container back in the order extractData reads it, with the height and the
        /// volume at the mark height computed from the characteristic.
        /// </summary>
        internal virtual void updateData(IList<ITreeItem> a_params, ref Int32 a_nOffset)
        {
            a_params[a_nOffset].doubleValue = GetH(); a_nOffset++;
            a_params[a_nOffset].intValue = (int)Type; a_nOffset++;
            a_params[a_nOffset].intValue = (int)Bottom; a_nOffset++;
            a_params[a_nOffset].doubleValue = Diameter; a_nOffset++;
            a_params[a_nOffset].doubleValue = Length; a_nOffset++;
            a_params[a_nOffset].doubleValue = Angle; a_nOffset++;
            a_params[a_nOffset].doubleValue = Radius; a_nOffset++;
            a_nOffset += 2;
            a_params[a_nOffset].doubleValue = V; a_nOffset++;
            a_params[a_nOffset].doubleValue = Hmark; a_nOffset++;
            a_params[a_nOffset].intValue = (int)reference; a_nOffset++;
            a_params[a_nOffset].doubleValue = limitVolumeInPercent; a_nOffset++;
            a_params[a_nOffset].doubleValue = GetFilling(Hmark); a_nOffset++;
            for (int i = 0; i < CHARACTERISTIC_POINTS; i++)
            {
                a_params[a_nOffset].doubleValue = Line[i, 0]; a_nOffset++;
                a_params[a_nOffset].doubleValue = Line[i, 1]; a_nOffset++;
            }
        }

        /// <summary>
        /// True when the maximum contents (the full container) are the reference, false for the
        /// safe contents up to the mark height.
        /// </summary>
        internal bool IsMCN()
        {
            return reference == TContainerReferenceVolumeRate.VOLUME_RATE_MCN;
        }

        /// <summary>
        /// Container height: the height of the last point of the characteristic.
        /// </summary>
        internal double GetH()
        {
            return Line[CHARACTERISTIC_POINTS - 1, 0];
        }

        internal double getH16()
        {
            return Line[CHARACTERISTIC_POINTS - 1, 0];
        }

        internal double getV16()
        {
            return Line[CHARACTERISTIC_POINTS - 1, 1];
        }

        /// <summary>
        /// Reference height scaled by the medium's factor: the container height for maximum
        /// contents, the mark height for safe contents.
        /// </summary>
        internal double get_hRef(double a_fSFactor)
        {
            return (IsMCN() ? GetH() : Hmark) * a_fSFactor;
        }

        /// <summary>
        /// Reference volume scaled by the cube of the medium's factor: the container volume for
        /// maximum contents, the volume at the mark height for safe contents.
        /// </summary>
        internal double get_vRef(double a_fSFactor)
        {
            return (IsMCN() ? V : GetFilling(Hmark)) * a_fSFactor * a_fSFactor * a_fSFactor;
        }

        /// <summary>
        /// Volume at a filling height, interpolated linearly between the points of the
        /// characteristic (and from the empty container to its first point); a height above the
        /// last point gives the volume of the last point.
        /// </summary>
        internal double GetFilling(double a_fHeight)
        {
            return interpolate(a_fHeight, 0, 1);
        }

        /// <summary>
        /// Filling height of a volume, the inverse of GetFilling.
        /// </summary>
        internal double GetFillingHeight(double a_fVolume)
        {
            return interpolate(a_fVolume, 1, 0);
        }

        private double interpolate(double a_fValue, int a_nFrom, int a_nTo)
        {
            if (a_fValue <= 0.0)
            {
                return 0.0;
            }
            double fFrom = 0.0;
            double fTo = 0.0;
            for (int i = 0; i < CHARACTERISTIC_POINTS; i++)
            {
                if (a_fValue <= Line[i, a_nFrom])
                {
                    if (Line[i, a_nFrom] == fFrom)
                    {
                        return Line[i, a_nTo];
                    }
                    return fTo + (a_fValue - fFrom) * (Line[i, a_nTo] - fTo) / (Line[i, a_nFrom] - fFrom);
                }
                fFrom = Line[i, a_nFrom];
                fTo = Line[i, a_nTo];
            }
            return fTo;
        }
    }
}
