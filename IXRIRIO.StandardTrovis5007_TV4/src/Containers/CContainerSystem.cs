using IXRIRIO.StandardTrovis5007_TV4.Media;
using System.Linq;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  /// <summary>
  /// Container-independent settings and pressure calculation.
  /// </summary>
  public class CContainerSystem
  {
    #region Member Variables

    /// <summary>
    /// This is static, so every instance shares the same payload value.
    /// </summary>
    static private int m_maxPayload;

    #endregion
    public bool isVehicle { get; set; } = false;

    public int maxPayload
    {
      get
      {
        return m_maxPayload;
      }
      set
      {
        m_maxPayload = value;
      }
    }
    public ENominalCapacity nominalCapacity { get; set; }

    // for vehileconfiguration only
    public int permissibleTotalWeight { get; set; }

    // for vehileconfiguration only
    public int vehicleWeight { get; set; }

    // Does not depend on a container instance
    // General formulation from Holland, Dood: 978-3-486-58227-1
    public double calculateDifferentialPressure(double a_fRelativHeight, CContainer a_container, CMedium a_medium)
    {
      // density of the medium in the container vs the density of the medium in the measuring line
      double fContainer = a_fRelativHeight * (a_medium.rhoFluid - a_medium.rhoContainer);

      // density difference between the used medium and the medium in the measuring line * the height of the measuring line
      double fMeasuringLine = a_container.measuringLineHeight * (a_medium.rhoFluid - a_medium.rhoMeasuringLine);

      // medium density of density of the medium in the container related to the density of the medium in the measuring line
      double fStatic = a_container.staticColumn * (a_medium.rhoContainer - a_medium.rhoMeasuringLine);

      // accelaration is constant since it is not influenced by selectable parameters 
      double fGravitationalAcceleration = 9.80665; // Holland, Doot: 978-3-486-58227-1

      // convert to [mbar]
      // shrinkfactor: Multiplicator, if the pipe is smaller then the container at the bottom
      double fDifferentialPressure = (fContainer + fMeasuringLine + fStatic) * fGravitationalAcceleration * a_medium.shrinkFactor / 100;
      return fDifferentialPressure;
    }
  }
}
