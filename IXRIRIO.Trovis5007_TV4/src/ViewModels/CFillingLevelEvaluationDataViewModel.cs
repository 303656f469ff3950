/*
 * Builds one differential-pressure item per medium of a container and checks them all against a
 * measuring cell. The constructor runs each medium's init with the container and container system
 * before reading its pressures. ValidateMeasuringRanges passes the same cell info to every item,
 * and each item writes its result back into its own medium.
 */
using System.Collections.Generic;
using IXRIRIO.Common;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Media;

namespace IXRIRIO.Trovis5007_TV4.ViewModels
{
  internal class CFillingLevelEvaluationDataViewModel : CNotifyPropertyChangedObject
  {
    private string m_identifier;

    public string Identifier
    {
      get
      {
        return m_identifier;
      }

      set
      {
        setProperty(ref m_identifier, value, nameof(Identifier));
      }
    }

    /// <summary>
    /// Filled only by the constructor, in the order of a_mediumInfo; an empty medium list leaves it
    /// empty.
    /// </summary>
    public IList<CDifferentialPressureDataViewModel> DifferentialPressures { get; } = new List<CDifferentialPressureDataViewModel>();

    public CFillingLevelEvaluationDataViewModel(CContainer a_container, IList<CMedium> a_mediumInfo, CContainerSystem a_containerSystem)
    {
      foreach (CMedium medium in a_mediumInfo)
      {
        medium.init(a_container, a_containerSystem);

        // Rounds to two decimals, so 0.12345 shows as 0.12 until a validation rounds it to a whole
        // number.
        var diffPressureViewModel = new CDifferentialPressureDataViewModel(medium)
        {
          MinDifferentialPressure = System.Math.Round(medium.minDifferentialPressure, 2),
          MaxDifferentialPressure = System.Math.Round(medium.maxDifferentialPressure, 2),
        };

        DifferentialPressures.Add(diffPressureViewModel);
      }
    }

    public void ValidateMeasuringRanges(CFillingLevelEvaluationDialogViewModel.MeasuringCellInfo a_measuringCellInfo)
    {
      // With no items nothing is checked, and no validity flag changes.
      foreach (var diffPressureViewModel in DifferentialPressures)
      {
        diffPressureViewModel.ValidateMeasuringRange(a_measuringCellInfo);
      }
    }
  }
}
