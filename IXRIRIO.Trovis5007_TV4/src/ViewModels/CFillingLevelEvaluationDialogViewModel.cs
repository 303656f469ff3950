using System.Collections.Generic;
using System.Globalization;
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
  /// View model of the filling level evaluation dialog: checks the differential pressures of the
  /// media of one tank against the span of the measuring cell read from the device.
  /// The parameter list holds the check kind, the cell range ID, the range table (count, then
  /// range, lower and upper limit per entry), the container, its characteristic, the container
  /// system, and the media (count, then one medium after the other).
  /// </summary>
  public class CFillingLevelEvaluationDialogViewModel : CNotifyPropertyChangedObject
  {
    /// <summary>
    /// The adjustable span of one measuring cell range.
    /// </summary>
    public class MeasuringCellInfo
    {
      public int MeasuringRange { get; set; }
      public double LowerLimit { get; set; }
      public double UpperLimit { get; set; }
    }

    public CFillingLevelEvaluationDialogViewModel(ITrovisCommunicationService a_communicationService, IList<ITreeItem> a_parameters)
    {
      int index = 1;
      m_communicationService = a_communicationService;
      m_cellRangeID = readMeasuringCellInfos(a_parameters, ref index, m_measuringCellInfos);

      CContainer container = CMediaFactory.createContainerFromData(a_parameters, ref index);
      container.init(CMediaFactory.createCharacteristicFromData(a_parameters, ref index).gridPoints);
      CContainerSystem containerSystem = CMediaFactory.createContainerSystemFromData(a_parameters, ref index);
      m_container = container;
      m_containerSystem = containerSystem;
      m_media = readMedia(a_parameters, ref index);

      FillingLevelEvaluation = new CFillingLevelEvaluationDataViewModel(container, m_media, containerSystem);
      validation = validateMeasuringRangeAsync();
    }

    #region Properties
    internal CFillingLevelEvaluationDataViewModel FillingLevelEvaluation { get; }

    public MeasuringCellInfo MeasuringCell
    {
      get { return m_measuringCell; }
      private set { setProperty(ref m_measuringCell, value, nameof(MeasuringCell)); }
    }

    /// <summary>
    /// Completes once the cell range is read and the media are checked.
    /// </summary>
    public Task validation { get; }
    #endregion

    /// <summary>
    /// Reads the cell range ID and the range table; returns the ID.
    /// </summary>
    internal static string readMeasuringCellInfos(IList<ITreeItem> a_parameters, ref int a_index, IList<MeasuringCellInfo> a_measuringCellInfos)
    {
      string cellRangeID = a_parameters[a_index].Value;
      a_index++;
      int count = a_parameters[a_index].intValue;
      a_index++;
      for (int i = 0; i < count; i++)
      {
        a_measuringCellInfos.Add(new MeasuringCellInfo
        {
          MeasuringRange = a_parameters[a_index].intValue,
          LowerLimit = a_parameters[a_index + 1].doubleValue,
          UpperLimit = a_parameters[a_index + 2].doubleValue
        });
        a_index += 3;
      }
      return cellRangeID;
    }

    internal static IList<CMedium> readMedia(IList<ITreeItem> a_parameters, ref int a_index)
    {
      int count = a_parameters[a_index].intValue;
      a_index++;
      List<CMedium> media = new List<CMedium>(count);
      for (int i = 0; i < count; i++)
      {
        media.Add(CMediaFactory.createMediumFromData(a_parameters, ref a_index));
      }
      return media;
    }

    /// <summary>
    /// A cell range that the table does not hold gives a span from 0 up to the range itself.
    /// </summary>
    internal static async Task<MeasuringCellInfo> readMeasuringCellAsync(ITrovisCommunicationService a_communicationService, string a_cellRangeID, IList<MeasuringCellInfo> a_measuringCellInfos)
    {
      string value = await a_communicationService.ReadParameterAsync(a_cellRangeID);
      int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int cellRange);
      return a_measuringCellInfos.FirstOrDefault(item => item.MeasuringRange == cellRange)
        ?? new MeasuringCellInfo { MeasuringRange = cellRange, LowerLimit = 0, UpperLimit = cellRange };
    }

    private async Task validateMeasuringRangeAsync()
    {
      MeasuringCell = await readMeasuringCellAsync(m_communicationService, m_cellRangeID, m_measuringCellInfos);
      FillingLevelEvaluation.ValidateMeasuringRanges(MeasuringCell);
    }

    private ITrovisCommunicationService m_communicationService;
    private string m_cellRangeID;
    private IList<MeasuringCellInfo> m_measuringCellInfos = new List<MeasuringCellInfo>();
    private MeasuringCellInfo m_measuringCell;
    private CContainer m_container;
    private CContainerSystem m_containerSystem;
    private IList<CMedium> m_media;
  }
}
