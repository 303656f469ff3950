/*
 * Models a cylindrical container body and converts between fill level and volume according to the
 * owning container's angle. Vertical cases use the plain cylinder formula. Horizontal volume is
 * the circular segment area times the length, and the horizontal level is found by approximating
 * over that volume function.
 */
using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerMiddleParts
{
  public class CCylindricContainerPart : CContainerMiddlePart
  {
    public CCylindricContainerPart(IContainer a_container) : base(a_container)
    {
    }

    public override double getLevelForVolume(double a_fVolume)
    {
      // Clamps requests above the stored volume so the result never exceeds the full level.
      if (a_fVolume >= volume)
      {
        a_fVolume = volume;
      }
      switch ((EContainerAngle)container.angle)
      {
        case EContainerAngle.HORIZONTAL:
          return CMediaFactory.approximateValue(a_fVolume, diameter, (double fLevel) => { return getVolumeForLevel(fLevel); });

        case EContainerAngle.VERTICAL:
          return getHeightForVolume(a_fVolume);

        default:
          throw new NotImplementedException("Non-horizontal and non-vertical cylindric calculations are currently not supported!");
      }
    }

    public override double getVolumeForLevel(double a_fLevel)
    {
      switch ((EContainerAngle)container.angle)
      {
        case EContainerAngle.HORIZONTAL:
          if (a_fLevel > diameter)
          {
            a_fLevel = diameter;
          }
          // betha is the level relative to the radius. For example, a half-full tank (level =
          // diameter/2) gives betha 1 and acos(0) = π/2, so the result is π·d²·h/8, which is half
          // the cylinder.
          double betha = 2*a_fLevel/diameter;
          return height*diameter*diameter/4* (Math.Acos((1 - betha)) - (1 - betha) * Math.Sqrt(betha * (2 - betha)));
        case EContainerAngle.VERTICAL:
          if (a_fLevel > height)
          {
            a_fLevel = height;
          }
          return getVolumeForHeight(a_fLevel);

        default:
          throw new NotImplementedException("Non-horizontal and non-vertical cylindric calculations are currently not supported!");
      }
    }

    #region public functions
    public double getHeightForVolume(double a_fVolume)
    {
      return (4 * a_fVolume) / (Math.PI * diameter * diameter);
    }

    public double getVolumeForHeight(double a_fHeight)
    {
      return (Math.PI * diameter * diameter * a_fHeight / 4);
    }
    #endregion
  }
}
