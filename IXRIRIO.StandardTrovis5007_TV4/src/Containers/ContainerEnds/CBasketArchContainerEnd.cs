/*
 * Models a basket-arch container end whose radius and flanging radius are fixed fractions of the
 * diameter, so both follow whatever diameter the end is initialized with. The container places one
 * such end below and one above its middle part when the bottom shape is BASKET_ARCH.
 */
using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds
{
  public class CBasketArchContainerEnd : CContainerEnd
  {
    public CBasketArchContainerEnd(IContainer a_container) : base(a_container)
    {
    }

    #region Properties
    public override double flangingRadius
    {
      get
      {
        // lecture notes TU Dresden SS2018 S.29
        return 0.154 * diameter;
      }
      protected set
      {
        throw new NotSupportedException("Basket arch container ends do not support setting the flanging radius directly! The flanging radius is generated via the diameter.");
      }
    }

    public override double radius
    {
      // Example: a 2 m diameter gives a 1.6 m radius and a 0.308 m flanging radius.
      get
      {
        // lecture notes TU Dresden SS2018 S.29
        return 0.8 * diameter;
      }
      protected set
      {
        throw new NotSupportedException("Basket arch container ends do not support setting the radius directly! The radius is generated via the diameter.");
      }
    }

    // implementation of CContainerEnd
    public override EContainerBottomShape shape { get { return EContainerBottomShape.BASKET_ARCH; } }
    #endregion
  }
}
