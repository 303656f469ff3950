/*
 * Builds a level-to-volume characteristic for a container as a list of grid points whose target
 * size is gridPointCount, which must be set before init is called. For vertical containers with a
 * flat bottom, init places gridPointCount evenly spaced levels. Otherwise it samples the
 * container's getVolumeForLevel densely, estimates the slope dV/dh at every sample, and keeps
 * points where the slope changes most. If the container reports itself invalid, a fixed table of
 * height fractions is used instead. The point count is then trimmed with getClosestPoint or topped
 * up from the fraction table, and any remaining mismatch raises an exception listing the
 * container's properties.
 */
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace IXRIRIO.StandardTrovis5007_TV4.Characteristics
{
    /// <summary>
    /// Object holding a characteristic of a container.
    /// </summary>
    public class CCharacteristic
    {
        #region FIELDS

        /// <summary>
        /// Backing list exposed as-is by gridPoints, so callers see and can change the same
        /// instance that init clears and refills.
        /// </summary>
        private List<CGridPoint> m_gridPoints = new List<CGridPoint>();

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets or sets the grid point count.
        /// </summary>
        /// <value>
        /// The grid point count.
        /// </value>
        public int gridPointCount { get; set; }

        /// <summary>
        /// Gets the grid points.
        /// </summary>
        /// <value>
        /// The grid points.
        /// </value>
        public List<CGridPoint> gridPoints
        {
            get { return m_gridPoints; }
        }

        /// <summary>
        /// Gets whether or not the determined characteristic us valid.
        /// </summary>
        /// <value>
        /// True, if characteristic is valid, otherwise false.
        /// </value>
        public bool isValid { get; private set; } = true;

        /// <summary>
        /// Gets the message if the characteristic is not valid.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string validityMessage { get; private set; } = String.Empty;

        #endregion

        #region FUNCTIONS PRIVATE

        /// <summary>
        /// Returns the interior point whose two neighbours differ least in volume, meaning the
        /// place where dropping it loses the least shape. The list must be ordered by level and
        /// hold at least two points. With exactly two points the loop does not run, and the second
        /// point is returned.
        /// </summary>
        private CGridPoint getClosestPoint(IList<CGridPoint> a_gridPoints)
        {
            // The start threshold is the last point's volume, so only a neighbour difference below
            // that value replaces the default.
            double dHelpGradient = a_gridPoints[a_gridPoints.Count - 1].volume;
            CGridPoint returnPoint = a_gridPoints[1];

            for (int i = 1; i < a_gridPoints.Count - 1; i++)
            {
                double dHelpGradient2 = a_gridPoints[i + 1].volume - a_gridPoints[i - 1].volume;
                if (dHelpGradient2 < dHelpGradient)
                {
                    dHelpGradient = dHelpGradient2;
                    returnPoint = a_gridPoints[i];
                }
            }

            return returnPoint;
        }

        #endregion

        #region FUNCTIONS PUBLIC

        /// <summary>
        /// Calculates a characteristic for a given container.
        /// </summary>
        /// <param name="a_container">The container for which the characteristic should be determined.</param>
        /// <param name="a_nLoopPointCount">Resolution of the calculation - amount of artificially added points.</param>
        /// <exception cref="NotImplementedException"></exception>
        public void init(CContainer a_container, int a_nLoopPointCount = 1000)
        {
            // Only the defined angle values 0 and 90 are accepted; any other angle stops init
            // before the list is touched.
            if (!Enum.IsDefined(typeof(EContainerAngle), a_container.angle))
            {
                throw new NotImplementedException("Characteristic grid points can not be determined for this container angle!");
            }

            // Clearing here keeps repeated init calls from piling points onto a previous result.
            gridPoints.Clear();

            List<CGridPoint> generatedGridPoints = new List<CGridPoint>(a_nLoopPointCount);

            double dHelpVol;
            double dHelpLevel = 0;
            int numberOfGridPointsToRemove;

            if (a_container.angle == 90)
            {
                if (a_container.bottomShape == EContainerBottomShape.FLAT)
                {
                    // Even spacing over the full height. For example, height 2 with gridPointCount
                    // 5 gives a step of 0.5 and levels 0, 0.5, 1, 1.5 and 2.
                    double dHelpHeight = a_container.height / (gridPointCount - 1);

                    for (double i = 0; i < gridPointCount; i++)
                    {
                        gridPoints.Add(new CGridPoint
                        {
                            level = i * dHelpHeight,
                            volume = a_container.getVolumeForLevel(i * dHelpHeight),
                        }
                        );
                    }

                    if (gridPoints.Count != gridPointCount)
                    {
                        attachContainerDataToExceptionMessage(a_container);
                    }

                    // Returns early, so the gradient selection and the trimming below never run
                    // for flat vertical containers.
                    return;
                }
                else
                {
                    double levelTemp = 0;
                    double heightCountTemp = 0;
                    // Sampling points are shared equally among the container ends. Integer
                    // division applies, so 1000 points and two ends give 500 per end; with no
                    // ends, this division throws.
                    int nCEnds = a_container.parts.OfType<CContainerEnd>().Count();

                    foreach (var part in a_container.parts)
                    {
                        if (part is CContainerEnd)
                        {
                            // Only end parts are sampled, 500 points each in the two-end case,
                            // spaced part height / 499 apart. Other parts only shift the base
                            // level through heightCountTemp.
                            for (int iIndex = 0; iIndex < a_nLoopPointCount / nCEnds; iIndex++)
                            {
                                levelTemp = part.height / ((a_nLoopPointCount / nCEnds) - 1) * iIndex;
                                dHelpLevel = heightCountTemp + levelTemp;
                                dHelpVol = a_container.getVolumeForLevel(dHelpLevel);
                                generatedGridPoints.Add(new CGridPoint
                                {
                                    level = dHelpLevel,
                                    volume = dHelpVol,
                                });
                            }
                        }
                        heightCountTemp += part.height;
                    }
                }

            }
            else
            {
                // For the horizontal angle, levels run from 0 to staticColumn in a_nLoopPointCount
                // equal steps, with both ends included.
                for (int i = 0; i < a_nLoopPointCount; i++)
                {
                    dHelpLevel = a_container.staticColumn / (a_nLoopPointCount - 1) * i;
                    dHelpVol = a_container.getVolumeForLevel(dHelpLevel);
                    generatedGridPoints.Add(new CGridPoint
                    {
                        level = dHelpLevel,
                        volume = dHelpVol,
                    });
                }
            }

            // get gradients
            if (a_container.isValid)
            {
                double gradientsSum;
                double gradientDeltaRequired;

                for (int i = 1; i < generatedGridPoints.Count - 1; i++)
                {
                    if (i >= 0 && i < generatedGridPoints.Count)
                    {
                        generatedGridPoints[i].gradient = (generatedGridPoints[i + 1].volume - generatedGridPoints[i - 1].volume) / (generatedGridPoints[i + 1].level - generatedGridPoints[i - 1].level);
                        generatedGridPoints[i].gradient = generatedGridPoints[i].gradient;
                    }
                }

                // The first and last samples have only one neighbour, so they use a one-sided
                // difference.
                generatedGridPoints[0].gradient = (generatedGridPoints[1].volume - generatedGridPoints[0].volume) / (generatedGridPoints[1].level - generatedGridPoints[0].level);
                generatedGridPoints[0].gradient = generatedGridPoints[0].gradient;

                generatedGridPoints[generatedGridPoints.Count - 1].gradient = (generatedGridPoints[generatedGridPoints.Count - 1].volume - generatedGridPoints[generatedGridPoints.Count - 2].volume) / (generatedGridPoints[generatedGridPoints.Count - 1].level - generatedGridPoints[generatedGridPoints.Count - 2].level);
                generatedGridPoints[generatedGridPoints.Count - 1].gradient = generatedGridPoints[generatedGridPoints.Count - 1].gradient;

                // The total change in absolute slope between neighbouring samples measures how
                // much the curve bends overall.
                gradientsSum = 0;
                for (int i = 0; i < generatedGridPoints.Count - 1; i++)
                {
                    gradientsSum += Math.Abs(Math.Abs(generatedGridPoints[i].gradient) - Math.Abs(generatedGridPoints[i + 1].gradient));
                }

                // The bending is split into gridPointCount - 1 equal shares. For example, a sum of
                // 12 with gridPointCount 5 gives a share of 3.
                gradientDeltaRequired = gradientsSum / (gridPointCount - 1);

                // select actual grid points from the generated ones - dependant on steepness
                gridPoints.Add(generatedGridPoints[0]);

                double gradientsTemp = 0;
                for (int i = 0; i < generatedGridPoints.Count - 1; i++)
                {
                    gradientsTemp += Math.Abs(Math.Abs(generatedGridPoints[i].gradient) - Math.Abs(generatedGridPoints[i + 1].gradient));
                    // With a share of 3, samples are kept when the running sum first passes 3,
                    // then 6, then 9. At most one point is added per sample, even if the sum jumps
                    // past several thresholds at once.
                    if (gradientsTemp > gradientDeltaRequired * gridPoints.Count)
                    {
                        gridPoints.Add(generatedGridPoints[i]);
                    }
                }

                // The last sample is appended separately, since the loop only reaches the
                // second-to-last index.
                gridPoints.Add(generatedGridPoints[generatedGridPoints.Count - 1]);
            }
            else
            {
                // There are sixteen fixed fractions of the height, spaced more tightly near 0 and
                // 1 than in the middle.
                foreach (var fraction in new List<double>() { 0, 0.023, 0.057, 0.099, 0.149, 0.207, 0.275, 0.360, 0.640, 0.725, 0.793, 0.851, 0.901, 0.943, 0.970, 1 })
                {
                    gridPoints.Add(new CGridPoint
                    {
                        level = a_container.height * fraction,
                        volume = a_container.getVolumeForLevel(a_container.height * fraction),
                    });
                }
            }

            // A positive value means too many points were picked. A negative value means too few.
            numberOfGridPointsToRemove = gridPoints.Count - gridPointCount;
            if (numberOfGridPointsToRemove > 0)
            {
                // Splitting at half height lets the removals alternate. Each removal comes from
                // the larger half, and ties go to the lower half, so both ends of the range keep
                // similar density.
                List<CGridPoint> lowerGridPointsList = gridPoints.Where(point => point.level <= a_container.height / 2).ToList();
                List<CGridPoint> upperGridPointsList = gridPoints.Where(point => point.level > a_container.height / 2).ToList();

                for (; numberOfGridPointsToRemove > 0; numberOfGridPointsToRemove--)
                {
                    // Example: with 12 lower and 8 upper points and 4 to remove, every removal
                    // falls on the lower half, leaving 8 and 8.
                    if (lowerGridPointsList.Count() >= upperGridPointsList.Count())
                    {
                        CGridPoint pointToDelete = getClosestPoint(lowerGridPointsList);
                        lowerGridPointsList.Remove(pointToDelete);
                    }
                    else
                    {
                        CGridPoint pointToDelete = getClosestPoint(upperGridPointsList);
                        upperGridPointsList.Remove(pointToDelete);
                    }
                }

                gridPoints.Clear();
                // Lower points are added before upper ones, and Where keeps the original order, so
                // the result stays ordered by level.
                gridPoints.AddRange(lowerGridPointsList);
                gridPoints.AddRange(upperGridPointsList);
            }
            else if (numberOfGridPointsToRemove < 0)
            {
                // When too few points were selected, the fixed fractions are appended in full.
                // The points are then sorted by level and any surplus is removed where the curve
                // is flattest.
                foreach (var fraction in new List<double>() { 0, 0.023, 0.057, 0.099, 0.149, 0.207, 0.275, 0.360, 0.640, 0.725, 0.793, 0.851, 0.901, 0.943, 0.970, 1 })
                {
                    gridPoints.Add(new CGridPoint
                    {
                        level = a_container.height * fraction,
                        volume = a_container.getVolumeForLevel(a_container.height * fraction),
                    });
                }

                // Sorting is required because getClosestPoint compares neighbours by list
                // position, and the appended fractions would otherwise sit out of level order.
                gridPoints.Sort((a, b) => a.level.CompareTo(b.level));
                // The surplus is recomputed after the sixteen fraction points have been added.
                for (numberOfGridPointsToRemove = gridPoints.Count - gridPointCount; numberOfGridPointsToRemove > 0; numberOfGridPointsToRemove--)
                {
                    gridPoints.Remove(getClosestPoint(gridPoints));
                }
            }

            // Any count other than gridPointCount ends in an exception from the helper below.
            if (gridPoints.Count != gridPointCount)
            {
                attachContainerDataToExceptionMessage(a_container);
            }
        }

        /// <summary>
        /// Always throws and never returns. The exception message lists the container's geometry,
        /// one property per line.
        /// </summary>
        private void attachContainerDataToExceptionMessage(CContainer a_container)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("Tank properties:");
            stringBuilder.AppendLine(string.Format("Angle: {0}", a_container.angle));
            stringBuilder.AppendLine(string.Format("Head/Bottomtype: {0}", a_container.bottomShape));
            stringBuilder.AppendLine(string.Format("Diameter: {0}", a_container.diameter));
            stringBuilder.AppendLine(string.Format("Height/Length: {0}", a_container.height));
            stringBuilder.AppendLine(string.Format("Type: {0}", a_container.type));
            stringBuilder.AppendLine(string.Format("Volume: {0}", a_container.volume));
            // The first part is cast directly. If the first part is null, the radius fields print
            // empty; if it is a part that is not a container end, the cast throws
            // InvalidCastException instead.
            stringBuilder.AppendLine(string.Format("Radius: {0} | Flanging radius: {1}", ((CContainerEnd)a_container.parts[0])?.radius, ((CContainerEnd)a_container.parts[0])?.flangingRadius));
            Exception ex = new Exception(stringBuilder.ToString());

            throw ex;
        }

        /// <summary>
        /// Under the Conditional attribute, calls to this method and their argument evaluation are
        /// removed from builds without the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        private void writePointsToFile(List<CGridPoint> a_tempGridPoints, CContainer a_container)
        {
            // Marks the characteristic invalid and records the required and found point counts,
            // using the current size of gridPoints.
            isValid = false;
            validityMessage = String.Format("Inadequate grid point count determined! Required: {0} Found: {1}", gridPointCount, gridPoints.Count);

            // Output goes to a fixed subfolder of the user's local application data, which is
            // created when it does not exist.
            string instDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                             "IXRIRIO AG\\TROVIS-VIEW 4\\500x\\5007");
            if (!Directory.Exists(instDir))
            {
                Directory.CreateDirectory(instDir);
            }
            // Writes one file per column, each holding one value per line: levels, volumes and
            // slopes of the dense samples. The selected points' levels and volumes follow in their
            // own files.
            File.WriteAllLines(Path.Combine(instDir, "hoehe.txt"), a_tempGridPoints.Select(item => item.level.ToString()));
            File.WriteAllLines(Path.Combine(instDir, "volumen.txt"), a_tempGridPoints.Select(item => item.volume.ToString()));
            File.WriteAllLines(Path.Combine(instDir, "steigung.txt"), a_tempGridPoints.Select(item => item.gradient.ToString()));
            File.WriteAllLines(Path.Combine(instDir, "punkte_hoehe.txt"), gridPoints.Select(item => item.level.ToString()));
            File.WriteAllLines(Path.Combine(instDir, "punkte_volumen.txt"), gridPoints.Select(item => item.volume.ToString()));
            // A missing or non-end first part yields 0 for both radii, so this dump does not throw
            // where the exception helper would.
            double radius = (a_container.parts[0] as CContainerEnd)?.radius ?? 0;
            double flangingRadius = (a_container.parts[0] as CContainerEnd)?.flangingRadius ?? 0;
            File.WriteAllLines(Path.Combine(instDir, "Eingabedaten.txt"), new[]
            {
                    String.Format("Winkel: {0}", a_container.angle),
                    String.Format("Bodenform: {0}", a_container.bottomShape),
                    String.Format("Durchmesser: {0}", a_container.diameter),
                    String.Format("Höhe/Länge: {0}", a_container.height),
                    String.Format("Type: {0}", a_container.type),
                    String.Format("Volumen: {0}", a_container.volume),
                    String.Format("R: {0} | r: {1}", radius, flangingRadius)
            });
        }
        #endregion
    }
}
