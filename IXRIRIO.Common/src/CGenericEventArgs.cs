using System;

namespace IXRIRIO.Common
{
  /// <summary>
  /// This class acts as a generic event args data container.
  /// </summary>
  public class CGenericEventArgs<SimpleType> : EventArgs
  {
    #region constructors

    /// <summary>
    /// The value is stored as given and cannot be changed afterward.
    /// </summary>
    public CGenericEventArgs(SimpleType a_value)
    {
      this.value = a_value;
    }
    #endregion

    #region properties

    public SimpleType value
    {
      get;
    }
    #endregion
  }
}
