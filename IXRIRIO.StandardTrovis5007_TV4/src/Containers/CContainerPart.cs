using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  /// <summary>
  /// Base of all container pieces. Each part keeps a back reference to its container, because its
  /// calculations depend on the container angle.
  /// </summary>
  public abstract class CContainerPart
  {
    private IContainer m_container;

    // gets derived in CCcontainer depending on the known parameters
    public virtual double height { get; set; }

    // gets derived in CCcontainer depending on the known parameters
    public virtual double diameter { get; set; }

    // gets derived in CCcontainer depending on the known parameters
    public virtual double volume { get; set; }

    /// <summary>
    /// Any access throws, and that includes CContainer.weight.
    /// </summary>
    public double weight { get { throw new NotImplementedException(); } }

    protected CContainerPart(IContainer a_container)
    {
      m_container = a_container;
    }

    public IContainer container
    {
      get { return m_container; }
    }

    // only useful, if the container is vertical (therefore the part)
    public abstract double getLevelForVolume(double a_fVolume);

    public abstract double getVolumeForLevel(double a_fLevel);
  }
}
