using System;
using System.Linq;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerMiddleParts
{
  public class CTruncatedConeContainerPart : CContainerMiddlePart
  {
    public double secondDiameter { get; private set; }

    /// <summary>
    /// Until a part is built this way, its diameter is the lower diameter and secondDiameter is the
    /// upper one.
    /// </summary>
    public CTruncatedConeContainerPart(IContainer a_container,  double a_fDiameter, double a_fHeight, double a_fVolume) : base(a_container)
    {
      // The second diameter of the truncated cone has to be initialized first due to its illogical derivation.
      diameter = a_fDiameter;
      height = a_fHeight;
      volume = a_fVolume;

      // The second diameter of a truncated cone can not be determined from any other given property.
      // This calculation was derived to get the result.
      double fRoot = Math.Sqrt((a_fDiameter * a_fDiameter) / 16 - (a_fDiameter * a_fDiameter) / 4 + 3 * volume / (height * Math.PI));
      secondDiameter = (fRoot - a_fDiameter / 4) * 2;
    }

    public override double getLevelForVolume(double a_fVolume)
    {
      if (container.angle != 90)
      {
        throw new NotSupportedException("Truncated cone container parts are only supported for vertical containers!");
      }
      // Volumes at or above the part volume clamp the level to the full height.
      if (a_fVolume >= volume)
      {
        return height;
      }
      // Caution: Expected level is returned in [m]
      if (diameter == secondDiameter)
      {
        // Calculate with formula of a cirlce area (S) times height (H) => level
        // H = S/(π*r²)
        // S = a_fVolume; r = diameter/2
        // H = S/(π*(d²/4))
        return a_fVolume / (Math.PI * ((diameter * diameter) / 4));
      }
      // The level is found by searching getVolumeForLevel up to the height of the part.
      return CMediaFactory.approximateValue(a_fVolume, height, (double fLevel) => { return getVolumeForLevel(fLevel); });
    }

    public override double getVolumeForLevel(double a_fLevel)
    {
      if (container.angle != 90)
      {
        throw new NotSupportedException("Truncated cone container parts are only supported for vertical containers!");
      }
      if (a_fLevel >= height)
      {
        return volume;
      }
      // Caution: Expected level is returned in [m]
      // H = Höhe; D= Durchmesser; 
      if (diameter > secondDiameter)
      {
        // alpha is derived from a triangle within the truncated cone: The triangles height is the height of the pycramidial cone and the opposit core is half the difference between the diameters
        // projized diameter: For any given point in the cone the actual diameter is reveal by projecting the diameter down to the axis of the cone. The diameter for H = 0 is d_1 and for H = z it's d_z
        double alpha = Math.Atan((diameter / 2 - (secondDiameter / 2)) / height);
        double tanHAlpha = diameter / 2 - Math.Tan(alpha) * a_fLevel;
        // Calculated with formula for a cutted cone volume (V), regarding the computed maximal level D
        // V = π*H/3(D_1²/4 + D_1/2*D_z + D_z²)
        return (a_fLevel * Math.PI / 3) * ((diameter * diameter) / 4 + (diameter / 2) * tanHAlpha + (tanHAlpha * tanHAlpha));
      }
      if (diameter < secondDiameter)
      {
        // alpha is derived from a triangle within the truncated cone: The triangles height is the height of the pycramidial cone and the opposit core is half the difference between the diameters
        // projized diameter: For any given point in the cone the actual diameter is reveal by projecting the diameter down to the axis of the cone. The diameter for H = 0 is d_1 and for H = z it's d_z
        double alpha = Math.Atan((secondDiameter / 2 - (diameter / 2)) / height);
        double tanHAlpha = a_fLevel * Math.Tan(alpha) + diameter / 2;
        // Calculated with formula for a cutted cone volume (V), regarding the computed maximal level D
        // V = π*H/3(D_1²/4 + D_1/2*D_z + D_z²)
        return (a_fLevel * Math.PI / 3) * ((diameter * diameter) / 4 + (diameter / 2) * tanHAlpha + (tanHAlpha * tanHAlpha));
      }
      // return cylindric container volume
      return 0.7853981633974483 * diameter * diameter * a_fLevel;
    }
  }
}
