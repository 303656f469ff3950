#region Using Directives

using IXRIRIO.StandardTrovis5007_TV4.Characteristics;
using IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  /// <summary>
  /// A tank is an ordered list of parts, bottom end first, then middle parts, then the top end.
  /// Without parts it falls back to the dimensions passed to the constructor.
  /// </summary>
  public class CContainer : IContainer
  {
    #region Member Variables
    private List<CContainerPart> m_parts = new List<CContainerPart>();
    private EKnownParameters m_knownParameters;
    private double m_fPermissibleFillingLimit;
    private double m_fDiameter;
    private double m_fMaxDiameter;
    private double m_fHeight;
    private double m_fPermissibleHeight;
    private double m_fPermissibleVolume;
    private double m_fRadius;
    private double m_fFlangingRadius;
    private double m_fVolume;
    #endregion

    #region Properties

    // implementation of IContainer
    public double diameter
    {
      get
      {
        if (parts == null || parts.Count == 0)
        {
          return this.m_fDiameter;
        }
        // The widest part defines the container diameter, e.g. a truncated cone stack with
        // diameters of 1.2 and 1.6 gives 1.6.
        return parts.Select(item => item.diameter).Max();
      }
    }

    // implementation of IContainer
    public EContainerBottomShape bottomShape { get; set; }

    // implementation of IContainer
    public double height
    {
      get
      {
        if (parts == null || parts.Count == 0)
        {
          return m_fHeight;
        }
        // Heights of stacked parts add up along the axis.
        return m_parts.Sum(item => item.height);
      }
    }

    // implementation of IContainer
    public double measuringLineHeight { get; set; } 

    // implementation of IContainer
    public List<CContainerPart> parts
    {
      get { return m_parts; }
    }

    // implementation of IContainer
    public double permissibleFillingLimit
    {
      get
      {
        if (!Double.IsNaN(m_fPermissibleFillingLimit))
        {
          return m_fPermissibleFillingLimit;
        }
        return 0;
      }
      set
      {
        m_fPermissibleFillingLimit = value;
      }
    }

    // implementation of IContainer
    public double permissibleHeight
    {
      get
      {
        if (!Double.IsNaN(m_fPermissibleHeight))
        {
          return m_fPermissibleHeight;
        }
        return 0;
      }
      set { m_fPermissibleHeight = value; }
    }

    // implementation of IContainer
    public double permissibleVolume
    {
      get
      {
        if (!Double.IsNaN(m_fPermissibleVolume))
        {
          return m_fPermissibleVolume;
        }
        return 0;
      }
      set { m_fPermissibleVolume = value; }
    }

    // implementation of IContainer
    public double staticColumn
    {
      get
      {
        // For a vertical container (angle 90) the static column is the full height, and for a
        // horizontal one it is the diameter.
        if (angle != 0)
        {
          return height;
        }
        return diameter;
      }
    }

    // implementation of IContainer
    public EContainerType type { get; private set; }

    // implementation of IContainer

    public double volume
    {
      get
      {
        if (parts == null || parts.Count == 0)
        {
          return m_fVolume;
        } 
        // Total volume is the sum of the part volumes, so it is only meaningful after init has
        // built and sized the parts.
        return m_parts.Sum(item => item.volume);
      }
    }

    // implementation of IContainer
    public double weight
    {
      get
      {
        // This throws as long as CContainerPart.weight is not implemented for the parts.
        return m_parts.Sum(item => item.weight);
      }
    }

    // this property represents the plausibility of the configured container
    public bool isValid { get; private set; } = true;

    // provides feedback for the user, depending on the invalid state of the container
    public string validityMessage { get; private set; } = string.Empty;

    #endregion

    public CContainer(EContainerType a_type, EKnownParameters a_knownParameters,
      double a_fRadius, double a_fFlangingRadius, double a_fDiameter, double a_fMaxDiameter, double a_fHeight, double a_fVolume,
      EContainerBottomShape a_bottomShape)
    {
      type = a_type;
      m_knownParameters = a_knownParameters;
      m_fRadius = a_fRadius;
      m_fFlangingRadius = a_fFlangingRadius;
      m_fDiameter = a_fDiameter;
      m_fMaxDiameter = a_fMaxDiameter;
      m_fHeight = a_fHeight;
      m_fVolume = a_fVolume;
      bottomShape = a_bottomShape;

      // The angle is fixed at construction, and every level and volume calculation branches on 0
      // or 90 only.
      switch (a_type)
      {
        case EContainerType.HORIZONTAL_CYLINDER:
          angle = 0;
          break;

        case EContainerType.VERTICAL_CYLINDER:
        case EContainerType.BALL:
        case EContainerType.CHARACTERISTIC:
          angle = 90;
          break;

        default:
          throw new NotSupportedException(string.Format("Containertyp currently not supported! Type:{0}", type.ToString()));
      }
    }

    // implementation of IContainer
    public int angle { get; private set; }


    // implementation of IContainer
    public int getContainerPosition(CContainerPart a_containerPart)
    {
      return parts.IndexOf(a_containerPart);
    }

    // implementation of IContainer
    public double getLevelForVolume(double a_fVolume)
    {
      double fLevel = 0.0;
      foreach (CContainerPart part in parts)
      {
        // The horizontal case approximates the whole container at once on every pass, so the
        // result does not depend on how many parts exist.
        if (this.angle == 0)
        {
          // All other cylindric calculations for level and volume are for verical containers
          // Therefore derive the level from horizontal container first
          // for horizontal containers
          fLevel = CMediaFactory.approximateValue(a_fVolume, diameter, (a_fLevel) => { return getVolumeForLevel(a_fLevel); });
        }
        else if (this.angle == 90)
        {
          // Parts are filled bottom-up, so once the volume is used up the higher parts contribute
          // no level.
          if (a_fVolume <= 0.0)
          {
            break;
          }
          fLevel += part.getLevelForVolume(a_fVolume);
          // The remaining volume can go negative, and that ends the loop on the next part.
          a_fVolume -= part.volume;
        }
      }
      return fLevel;
    }

    // implementation of IContainer
    public double getVolumeForLevel(double a_fLevel)
    {
      double fVolume = 0.0;
      foreach (CContainerPart part in m_parts)
      {
        // Lying parts share the same level, so each part adds its own cross-section volume at that
        // level.
        if (this.angle == 0)
        {
          // for horizontal containers
          fVolume += part.getVolumeForLevel(a_fLevel);
        }
        else if (this.angle == 90)
        {
          // Standing parts are stacked, so the level left over for the next part drops by the
          // height of this part.
          if (a_fLevel <= 0.0)
          {
            break;
          }
          fVolume += part.getVolumeForLevel(a_fLevel);
          a_fLevel -= part.height;
        }
        else
        {
          // Do not calculate with something different then 0° or 90°
          throw new NotImplementedException("Determine the volume for diagonal containers is not implemented!");
        }
      }
      return fVolume;
    }

    // Will initialize the container dimensions with no grid points
    // for characteristic containers use the method with the additional parameter
    [System.Diagnostics.DebuggerStepThrough]
    public void init()
    {
      // This passes null, which is only valid for types other than CHARACTERISTIC, because that
      // type throws without grid points.
      init(null);
    }

    // Inializes the container with a grid point list for characteristic containers
    // It will put a new characteristic container part with the calculated grid points
    [System.Diagnostics.DebuggerStepThrough]
    public void init(List<CGridPoint> a_oldGridPoints)
    {
      init(a_oldGridPoints, EPermissibleParameter.FILLING_LEVEL_CHANGED);
    }

    // It will put a new characteristic container part with the calculated grid points
    public void init(List<CGridPoint> a_oldGridPoints, EPermissibleParameter a_permissibleParameter)
    {
      parts.Clear();
      // Distribute calls to construtors depending on the container type
      switch (type)
      {
        case EContainerType.BALL:
          // A ball is modelled as two radius ends with no middle part, each built with half the
          // diameter as its radius.
          bottomShape = EContainerBottomShape.VIA_RADIUS;
          // The radius for a ball is half of the diameter
          m_fRadius = m_fDiameter / 2;
          break;

        case EContainerType.CHARACTERISTIC:
          bottomShape = EContainerBottomShape.FLAT;
          // Characteristic containers are always derived from grid points, whatever known
          // parameters were given.
          m_knownParameters = EKnownParameters.HEIGHT_VOLUME_GRID_POINTS;
          // Since the dimensions of the middle part of the container are defined by the characteristic table
          // no other parameters are required.
          parts.Add(new ContainerMiddleParts.CCharacteristicContainerPart(this));
          break;

        case EContainerType.VERTICAL_CYLINDER:
        case EContainerType.HORIZONTAL_CYLINDER:
          parts.Add(new ContainerMiddleParts.CCylindricContainerPart(this));
          break;

        default:
          throw new NotSupportedException(string.Format("Containertyp currently not supported! Type:{0}", type.ToString()));
      }
      // The bottom end is inserted at index 0 and the top end is appended, which keeps the
      // bottom-to-top order that the vertical stacking loops rely on.
      switch (this.bottomShape)
      {
        case EContainerBottomShape.BASKET_ARCH:
          parts.Insert(0, new ContainerEnds.CBasketArchContainerEnd(this));
          parts.Add(new ContainerEnds.CBasketArchContainerEnd(this));
          break;

        case EContainerBottomShape.DISHED_END:
          parts.Insert(0, new ContainerEnds.CDishedEndBottom(this));
          parts.Add(new ContainerEnds.CDishedEndBottom(this));
          break;

        case EContainerBottomShape.VIA_RADIUS:
          parts.Insert(0, new ContainerEnds.CRadiusContainerEnd(this, m_fRadius));
          parts.Add(new ContainerEnds.CRadiusContainerEnd(this, m_fRadius));
          break;

        case EContainerBottomShape.VIA_RADIUS_FLANGING_RADIUS:
          parts.Insert(0, new ContainerEnds.CRadiusFlangingRadiusContainerEnd(this, m_fRadius, m_fFlangingRadius));
          parts.Add(new ContainerEnds.CRadiusFlangingRadiusContainerEnd(this, m_fRadius, m_fFlangingRadius));
          break;

        case EContainerBottomShape.FLAT:
          break;

        default:
          throw new NotSupportedException("Bottom shape is currently not supported!");
      }

      // Unknown dimensions will be determined from the existing ones
      switch (this.m_knownParameters)
      {
        case EKnownParameters.DIAMETER_HEIGHT:
          {
            // there are only vertical cylindric containers supported with this configuration
            double fTmpHeight = this.m_fHeight;
            foreach (ContainerEnds.CContainerEnd end in parts.OfType<CContainerEnd>())
            {
              end.init(m_fDiameter);
              // The ends must be initialised before their height is subtracted, e.g. a height of 5
              // with ends of 0.4 each leaves 4.2 for the cylinder.
              fTmpHeight = fTmpHeight - end.height;
            }
            // Use the leftover hight for all cylindric container parts in the container
            foreach (ContainerMiddleParts.CCylindricContainerPart middle in parts.OfType<ContainerMiddleParts.CCylindricContainerPart>())
            {
              middle.diameter = this.m_fDiameter;
              middle.height = fTmpHeight;
              middle.volume = middle.getVolumeForHeight(middle.height);
            }
            break;
          }

        case EKnownParameters.DIAMETER_VOLUME:
          {
            // there are only vertical cylindric containers supported with this configuration
            double fTmpVolume = this.m_fVolume;
            // Use the leftover volume for all cylindric container parts in the container
            foreach (ContainerEnds.CContainerEnd end in parts.OfType<CContainerEnd>())
            {
              end.init(m_fDiameter);
              // For example, a volume of 10 with ends of 0.5 each leaves 9 for the cylinder.
              fTmpVolume = fTmpVolume - end.volume;
            }
            foreach (ContainerMiddleParts.CCylindricContainerPart middle in parts.OfType<ContainerMiddleParts.CCylindricContainerPart>())
            {
              middle.diameter = this.m_fDiameter;
              middle.volume = fTmpVolume;
              middle.height = middle.getHeightForVolume(middle.volume); 
            }
            break;
          }

        case EKnownParameters.HEIGHT_VOLUME:
          // The diameter can not be determinded mathematically from these known parameters
          // Use approximation to determine the corresponding diameter.
          m_fDiameter = CMediaFactory.approximateValue(this.m_fVolume, this.m_fMaxDiameter, (a_fDiameter) =>
          {
            // Try different diameters to result in the right volume.
            // The bottom and top parts are dependet on the currently tried diameter
            double fTmpHeight = this.m_fHeight;
            double fTmpVolume = this.m_fVolume;
            foreach (ContainerEnds.CContainerEnd end in parts.OfType<CContainerEnd>())
            {
              end.init(a_fDiameter);
              // Min caps each deduction at the total height, but two ends together can still push
              // the remaining height below zero.
              fTmpHeight = fTmpHeight - Math.Min(this.m_fHeight, end.height);
              fTmpVolume = fTmpVolume - end.volume;
            }
            // All middle parts with the currently tied diamater must provide the right volume for the remaining height
            foreach (ContainerMiddleParts.CContainerMiddlePart middle in parts.OfType<ContainerMiddleParts.CContainerMiddlePart>())
            {
              middle.diameter = a_fDiameter; // temporary diameter for approximation
              middle.volume = ((fTmpHeight * a_fDiameter * a_fDiameter) * Math.PI) / 4; // not using the method implemented at the specific container part, since the volume is already known here
              middle.height = fTmpHeight; // Set the remaining height as the height for all noncylindric container parts
            }
            // returning the resulting volume for an diameter to the caller of the approximation function
            return this.volume; // Container object has to be initialized, since it will interate through its child objects
          });
          break;

        case EKnownParameters.HEIGHT_VOLUME_GRID_POINTS:
          // This is reached for every CHARACTERISTIC container, because its known parameters are
          // forced above.
          if (a_oldGridPoints == null)
          {
            throw new ArgumentNullException("No grid points given to determine the characteristic container!");
          }
          foreach (ContainerMiddleParts.CCharacteristicContainerPart characteristic in parts.OfType<ContainerMiddleParts.CCharacteristicContainerPart>())
          {
            // Initialize the characterstic container with the old grid points for partial filling level calculation
            characteristic.init(a_oldGridPoints);
          }
          break;

        case EKnownParameters.VOLUME:
          // Calculat the diameter for the known volume assuming that there are no other container parts (cylindric) except the ends, which can be derived from the diameter
          // calculation according to Holland Chap.2.8 p.14
          double fDiameter = Math.Pow((6 * this.m_fVolume) / Math.PI, 1.0 / 3.0);
          foreach (ContainerEnds.CContainerEnd end in parts.OfType<CContainerEnd>())
          {
            end.init(fDiameter);
          }
          break;

        default:
          throw new NotSupportedException("This type of the unkown value is not supported!");
      }

      // validity has to be checked after initializing, since it acces the container dimenisions
      foreach (CContainerPart part in parts)
      {
        // This check only sets the flag to false and never resets it, so a later successful init
        // cannot revalidate the container.
        if (part.volume <= 0 || part.height <= 0 || part.diameter <= 0)
        {
          isValid = false;
          validityMessage = "Invalid container dimensions!";
        }
      }
      // Set permissible value, if not caused by setting permissible parameters 
      determinePermissibleValues(a_permissibleParameter);
    }

    #region Private Functions
    /// <summary>
    /// One permissible value is the input, and the other two are derived from it. The filling limit
    /// is a percentage of the total volume.
    /// </summary>
    private void determinePermissibleValues(EPermissibleParameter a_permissibleParameter)
    {
      if (a_permissibleParameter == EPermissibleParameter.FILLING_LEVEL_CHANGED)
      {
        // For example, a limit of 80 with a volume of 10 gives a permissible volume of 8.
        m_fPermissibleVolume = m_fPermissibleFillingLimit * this.volume / 100;
      }
      if (a_permissibleParameter == EPermissibleParameter.HEIGHT_CHANGED)
      {
        m_fPermissibleVolume = this.getVolumeForLevel(m_fPermissibleHeight);
      }
      if (a_permissibleParameter == EPermissibleParameter.FILLING_LEVEL_CHANGED || 
          a_permissibleParameter == EPermissibleParameter.VOLUME_CHANGED)
      {
        m_fPermissibleHeight = this.getLevelForVolume(m_fPermissibleVolume);
      }
      // The filling limit is always recomputed from the permissible volume. A zero total volume
      // gives NaN or infinity here, which the getter maps to 0 only for NaN.
      m_fPermissibleFillingLimit = m_fPermissibleVolume * 100 / this.volume;
    }
    #endregion
  }
}
