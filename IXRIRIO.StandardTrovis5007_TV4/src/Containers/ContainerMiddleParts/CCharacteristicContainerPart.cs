using IXRIRIO.StandardTrovis5007_TV4.Characteristics;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerMiddleParts
{
  /// <summary>
  /// Middle part built from a level/volume table as a stack of truncated cones, one between each
  /// pair of neighbouring grid points.
  /// </summary>
  public class CCharacteristicContainerPart : CContainerMiddlePart
  {
    #region Member Variables
    private List<CTruncatedConeContainerPart> m_truncatedConeParts = new List<CTruncatedConeContainerPart>();
    #endregion

    public CCharacteristicContainerPart(IContainer a_container) : base(a_container)
    {
    }

    // Use the maximum diameter of all truncated cone parts
    public override double diameter
    {
      get
      {
        // Max throws on an empty list, so the part must be initialised before diameter is read.
        return m_truncatedConeParts.Select(item => item.diameter).Max();
      }
    }

    // Use the sum of all truncated cone part heights to get the height of the whole characteristic container part
    public override double height
    {
      get
      {
        return m_truncatedConeParts.Sum(item => item.height);
      }
    }

    // Use the sum of all truncated cone part Volumes to get the Volume of the whole characteristic container part
    public override double volume
    {
      get
      {
        return m_truncatedConeParts.Sum(item => item.volume);
      }
    }

    public override double getLevelForVolume(double a_fVolume)
    {
      double fLevel = 0.0;
      foreach (CTruncatedConeContainerPart part in m_truncatedConeParts)
      {
        if (a_fVolume <= 0.0)
        {
          break;
        }
        fLevel += part.getLevelForVolume(a_fVolume);
        a_fVolume -= part.volume;
      }
      return fLevel;
    }

    public override double getVolumeForLevel(double a_fLevel)
    {
      double fVolume = 0.0;
      foreach (CTruncatedConeContainerPart part in m_truncatedConeParts)
      {
        if (a_fLevel <= 0.0)
        {
          break;
        }
        fVolume += part.getVolumeForLevel(a_fLevel);
        a_fLevel -= part.height;
      }
      return fVolume;
    }

    internal void init(List<CGridPoint> a_gridPoints)
    {
      // Delete old grid points and truncated cone parts
      m_truncatedConeParts.Clear();

      // The assignments also write the inherited properties, and the first cone starts at diameter
      // 0. Grid point 0 is skipped, so the table is assumed to begin at level 0 with volume 0.
      m_truncatedConeParts.Add(new CTruncatedConeContainerPart(container, diameter = 0.0, height = a_gridPoints[1].level, volume = a_gridPoints[1].volume));
      for (int loopCounter = 2; loopCounter < a_gridPoints.Count; loopCounter++)
      {
        // Each cone starts at the top diameter of the one below it, so an error in one cone
        // carries into all cones above it. For example, points at (1, 2) and (3, 5) give a cone of
        // height 2 and volume 3.
        m_truncatedConeParts.Add(new CTruncatedConeContainerPart(container, diameter = m_truncatedConeParts.Last().secondDiameter, height = a_gridPoints[loopCounter].level - a_gridPoints[loopCounter - 1].level, volume = a_gridPoints[loopCounter].volume - a_gridPoints[loopCounter - 1].volume));
      }
    }
  }
}
