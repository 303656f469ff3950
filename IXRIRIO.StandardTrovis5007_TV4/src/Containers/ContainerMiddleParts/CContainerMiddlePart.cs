/*
 * Shared base for body sections between container ends; adds no behaviour.
 */
namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerMiddleParts
{
  public abstract class CContainerMiddlePart : CContainerPart
  {
    public CContainerMiddlePart(IContainer a_container) : base(a_container)
    {
    }
  }
}
