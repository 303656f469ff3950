using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIO.Common;
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.TrovisLogic.Services;

namespace IXRIRIO.Trovis5007_TV4.ViewModels
{
  /// <summary>
  /// View model of the differential pressure evaluation dialog: one row per medium of the tank,
  /// each checked against the span of the measuring cell read from the device. The parameter
  /// list is laid out as for the filling level evaluation dialog.
  /// </summary>
  public class CDifferentialPressureEvaluationDialogViewModel : CNotifyPropertyChangedObject
  {
    public CDifferentialPressureEvaluationDialogViewModel(ITrovisCommunicationService a_communicationService, IList<ITreeItem> a_parameters)
    {
      int index = 1;
      m_communicationService = a_communicationService;
      m_cellRangeID = CFillingLevelEvaluationDialogViewModel.readMeasuringCellInfos(a_parameters, ref index, m_measuringCellInfos);

      CContainer container = CMediaFactory.createContainerFromData(a_parameters, ref index);
      container.init(CMediaFactory.createCharacteristicFromData(a_parameters, ref index).gridPoints);
      CContainerSystem containerSystem = CMediaFactory.createContainerSystemFromData(a_parameters, ref index);

      TankData = CFillingLevelEvaluationDialogViewModel.readMedia(a_parameters, ref index)
        .Select(medium => new CTankDataViewModel(container, medium, containerSystem)).ToList();
      validation = validateMeasuringRangeAsync();
    }

    internal IList<CTankDataViewModel> TankData { get; }

    /// <summary>
    /// Completes once the cell range is read and the media are checked.
    /// </summary>
    public Task validation { get; }

    private async Task validateMeasuringRangeAsync()
    {
      CFillingLevelEvaluationDialogViewModel.MeasuringCellInfo measuringCell =
        await CFillingLevelEvaluationDialogViewModel.readMeasuringCellAsync(m_communicationService, m_cellRangeID, m_measuringCellInfos);
      foreach (CTankDataViewModel tankData in TankData)
      {
        tankData.ValidateMeasuringRange(measuringCell);
      }
    }

    private ITrovisCommunicationService m_communicationService;
    private string m_cellRangeID;
    private IList<CFillingLevelEvaluationDialogViewModel.MeasuringCellInfo> m_measuringCellInfos = new List<CFillingLevelEvaluationDialogViewModel.MeasuringCellInfo>();
  }
}
