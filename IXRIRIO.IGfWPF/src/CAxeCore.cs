/*
 * Wraps an IAxeCore "pure axe" (a CPureAxeCore unless one is supplied) in a WPF Animatable. Its
 * state is exposed both as dependency properties for binding and animation and as plain properties
 * that forward to the pure axe. Two handlers keep the sides in step: pureAxeCorePropertyChanged
 * copies pure-axe changes into the dependency properties and re-raises them as axePropertyChanged,
 * while depPropertyChanged writes dependency-property changes back into the pure axe. The flag
 * m_bInPureAxeValueChanged is set around every pure-to-dependency write so those writes are not
 * sent back. A static dictionary maps each pure axe to its wrapper, so createFromIAxeCore hands
 * out one wrapper per pure axe.
 */
using IXRIRIO.IGfAllBase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace IXRIRIO.IGfWPF
{
  public class CAxeCore : Animatable, IAxeCore
  {
    #region for dependencyproperty und notification
    /// <summary>
    /// Each property is registered under the same name the pure axe uses in its change notices.
    /// Both sync switches dispatch on these strings, so a renamed registration falls into their
    /// default branch and throws NotImplementedException.
    /// </summary>
    public static readonly DependencyProperty absoluteMinProperty;
    public static readonly DependencyProperty absoluteRangeProperty;
    /// <summary>
    /// The key is private, so only this class can set scrollMax. Outside code can read
    /// scrollMaxProperty, but WPF rejects a SetValue on a read-only property made without its key.
    /// </summary>
    private static readonly DependencyPropertyKey scrollMaxPropertyKey;
    public static readonly DependencyProperty scrollMaxProperty;
    public static readonly DependencyProperty currentMinProperty;
    public static readonly DependencyProperty currentRangeProperty;
    public static readonly DependencyProperty defaultMinProperty;
    public static readonly DependencyProperty defaultRangeProperty;
    public static readonly DependencyProperty minimumRangeProperty;
    public static readonly DependencyProperty calculatedScalesProperty;
    public static readonly DependencyProperty isAnimatedProperty;
    public static readonly DependencyProperty inverseScreenDirectionProperty;
    public static readonly DependencyProperty axeNameProperty;
    public static readonly DependencyProperty axeUnitProperty;
    public static readonly DependencyProperty absoluteScaleValuesProperty;

    /// <summary>
    /// The metadata defaults here (0, 100, NaN, 1, empty strings, false) are only visible until a
    /// constructor's initDepPropertyBindings overwrites every property with the pure axe's current
    /// value. Every property uses the same depPropertyChanged callback, which tells them apart by
    /// name.
    /// </summary>
    static CAxeCore()
    {
      absoluteMinProperty = DependencyProperty.Register(
          "absoluteMin",
          typeof(double),
          typeof(CAxeCore),
          new FrameworkPropertyMetadata(
              0.0,
              FrameworkPropertyMetadataOptions.AffectsRender,
              depPropertyChanged));
      absoluteRangeProperty = DependencyProperty.Register(
          "absoluteRange",
          typeof(double),
          typeof(CAxeCore),
          new FrameworkPropertyMetadata(
              100.0,
              FrameworkPropertyMetadataOptions.AffectsRender,
              depPropertyChanged));
      currentMinProperty = DependencyProperty.Register(
          "currentMin",
          typeof(double),
          typeof(CAxeCore),
          new FrameworkPropertyMetadata(0.0,
              FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
              depPropertyChanged));
      currentRangeProperty = DependencyProperty.Register(
          "currentRange",
          typeof(double),
          typeof(CAxeCore),
          new FrameworkPropertyMetadata(100.0,
              FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
              depPropertyChanged));
      defaultMinProperty = DependencyProperty.Register(
          "defaultMin",
          typeof(double),
          typeof(CAxeCore),
          new FrameworkPropertyMetadata(Double.NaN,
              FrameworkPropertyMetadataOptions.AffectsRender,
              depPropertyChanged));
      defaultRangeProperty = DependencyProperty.Register(
          "defaultRange",
          typeof(double),
          typeof(CAxeCore),
          new FrameworkPropertyMetadata(Double.NaN,
              FrameworkPropertyMetadataOptions.AffectsRender,
              depPropertyChanged));
      minimumRangeProperty = DependencyProperty.Register(
          "minimumRange",
          typeof(double),
          typeof(CAxeCore),
          new FrameworkPropertyMetadata(
              1.0,
              FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
              depPropertyChanged));
      scrollMaxPropertyKey = DependencyProperty.RegisterReadOnly(
          "scrollMax",
          typeof(double),
          typeof(CAxeCore),
          new FrameworkPropertyMetadata(
              0.0,
              FrameworkPropertyMetadataOptions.None,
              depPropertyChanged));
      scrollMaxProperty = scrollMaxPropertyKey.DependencyProperty;
      // WPF shares a metadata default value across instances, so this one ObservableCollection
      // would be common to every instance; initDepPropertyBindings replaces it with the pure axe's
      // own list in each constructor.
      calculatedScalesProperty = DependencyProperty.Register(
          "calculatedScales",
          typeof(IList<double>),
          typeof(CAxeCore),
          new FrameworkPropertyMetadata(
              new ObservableCollection<double>(),
              FrameworkPropertyMetadataOptions.None,
              depPropertyChanged));
      isAnimatedProperty = DependencyProperty.Register(
          "isAnimated",
          typeof(bool),
          typeof(CAxeCore),
          new FrameworkPropertyMetadata(
              false,
              FrameworkPropertyMetadataOptions.None,
              depPropertyChanged));
      inverseScreenDirectionProperty = DependencyProperty.Register(
          "inverseScreenDirection",
          typeof(bool),
          typeof(CAxeCore),
          new FrameworkPropertyMetadata(
              false,
              FrameworkPropertyMetadataOptions.AffectsRender,
              depPropertyChanged));
      axeNameProperty = DependencyProperty.Register(
          "axeName",
          typeof(string),
          typeof(CAxeCore),
          new FrameworkPropertyMetadata(
              string.Empty,
              FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
              depPropertyChanged));

      axeUnitProperty = DependencyProperty.Register(
          "axeUnit",
          typeof(string),
          typeof(CAxeCore),
          new FrameworkPropertyMetadata(
              string.Empty,
              FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
              depPropertyChanged));
      absoluteScaleValuesProperty = DependencyProperty.Register(
          "absoluteScaleValues",
          typeof(bool),
          typeof(CAxeCore),
          new FrameworkPropertyMetadata(
              false,
              FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
              new PropertyChangedCallback(depPropertyChanged)));
    }

    /// <summary>
    /// Freezable calls this when it needs a new instance, for example while copying. The result
    /// gets its own new pure axe and its own dictionary entry through the public constructor.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
      return new CAxeCore();
    }
    #endregion for dependencyproperty und notification

    #region for wrapping the pure object to support real wrapping in C#
    /// <summary>
    /// Field initializers run before either constructor body, so the protected constructor first
    /// gets this fresh CPureAxeCore and then replaces it with the supplied axe; only the
    /// replacement is registered and bound.
    /// </summary>
    private IAxeCore m_pureAxeCore = new CPureAxeCore();
    public IAxeCore pureAxeCore { get => m_pureAxeCore; }
    /// <summary>
    /// Wraps the pure axe's clone through the protected constructor rather than createFromIAxeCore,
    /// so the object returned by the pure clone must not already be in m_axeCoreDict, or
    /// Dictionary.Add throws.
    /// </summary>
    public IAxeCore clone() { return new CAxeCore( m_pureAxeCore.clone() ); }

    /// <summary>
    /// Static and shared by all instances: keys are pure axes and values are their wrappers. Both
    /// constructors add an entry, and Dictionary.Add throws ArgumentException if the same pure axe
    /// is registered twice.
    /// </summary>
    protected static Dictionary<IAxeCore, CAxeCore> m_axeCoreDict = new Dictionary<IAxeCore, CAxeCore>();

    public CAxeCore() {
      m_axeCoreDict.Add(m_pureAxeCore, this);
      initDepPropertyBindings();
    }

    /// <summary>
    /// Returns null for null, the existing wrapper when the pure axe is already registered, and
    /// otherwise a new wrapper. Calling it twice with the same pure axe therefore yields the same
    /// CAxeCore both times, so all its users share one set of dependency properties.
    /// </summary>
    public static CAxeCore createFromIAxeCore( IAxeCore a_AxeCore) {
      if (a_AxeCore == null)
        return null;

      if (m_axeCoreDict.ContainsKey(a_AxeCore))
        return m_axeCoreDict[a_AxeCore];

      return new CAxeCore( a_AxeCore );
    }

    /// <summary>
    /// Callers must pass a pure axe that is not registered yet; createFromIAxeCore checks this
    /// before calling here. A null argument fails at the dictionary, which rejects null keys.
    /// </summary>
    protected CAxeCore(IAxeCore a_AxeCore) {
      m_pureAxeCore = a_AxeCore;
      m_axeCoreDict.Add(m_pureAxeCore, this);
      initDepPropertyBindings();
    }

    /// <summary>
    /// The flag is held for all copies, so depPropertyChanged returns at once and nothing is
    /// written back into the pure axe; scrollMax goes through its key because it is read-only. The
    /// subscription comes last, so no notice is handled before the values are in place. Calling
    /// this twice would subscribe the handler twice.
    /// </summary>
    private void initDepPropertyBindings() {
      if (m_pureAxeCore == null)
        return;

      m_bInPureAxeValueChanged = true;
      this.SetValue( absoluteMinProperty, m_pureAxeCore.absoluteMin );
      this.SetValue( absoluteRangeProperty, m_pureAxeCore.absoluteRange );
      this.SetValue( currentMinProperty, m_pureAxeCore.currentMin );
      this.SetValue( currentRangeProperty, m_pureAxeCore.currentRange );
      this.SetValue( defaultMinProperty, m_pureAxeCore.defaultMin );
      this.SetValue( defaultRangeProperty, m_pureAxeCore.defaultRange );
      this.SetValue( minimumRangeProperty, m_pureAxeCore.minimumRange );
      this.SetValue( scrollMaxPropertyKey, m_pureAxeCore.scrollMax );
      this.SetValue( calculatedScalesProperty, m_pureAxeCore.calculatedScales );
      this.SetValue( isAnimatedProperty, m_pureAxeCore.isAnimated );
      this.SetValue( inverseScreenDirectionProperty, m_pureAxeCore.inverseScreenDirection );
      this.SetValue( axeNameProperty, m_pureAxeCore.axeName );
      this.SetValue( axeUnitProperty, m_pureAxeCore.axeUnit );
      this.SetValue( absoluteScaleValuesProperty, m_pureAxeCore.absoluteScaleValues );
      m_bInPureAxeValueChanged = false;

      m_pureAxeCore.axePropertyChanged += pureAxeCorePropertyChanged;
    }

    /// <summary>
    /// Undoes the subscription made by initDepPropertyBindings. After this, pure-axe changes no
    /// longer reach the dependency properties or this wrapper's axePropertyChanged listeners.
    /// </summary>
    private void removeDepPropertyBindings() {
      if (m_pureAxeCore == null)
        return;

      m_pureAxeCore.axePropertyChanged -= pureAxeCorePropertyChanged;
    }

    /// <summary>
    /// Pure axe to dependency property direction. Its writes are flagged so depPropertyChanged does
    /// not send them back, which prevents an endless ping-pong between the two objects.
    /// </summary>
    private void pureAxeCorePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      m_bInPureAxeValueChanged = true;
      switch (e.PropertyName) {
        // currentMax and absoluteMax have no dependency property here, so only the forwarded event
        // below reports them.
        case "currentMax": break;
        case "absoluteMax": break;
        case "absoluteMin": this.SetValue( absoluteMinProperty, m_pureAxeCore.absoluteMin ); break;
        case "absoluteRange": this.SetValue( absoluteRangeProperty, m_pureAxeCore.absoluteRange ); break;
        case "currentMin": this.SetValue( currentMinProperty, m_pureAxeCore.currentMin ); break;
        case "currentRange": this.SetValue( currentRangeProperty, m_pureAxeCore.currentRange ); break;
        case "defaultMin": this.SetValue( defaultMinProperty, m_pureAxeCore.defaultMin ); break;
        case "defaultRange": this.SetValue( defaultRangeProperty, m_pureAxeCore.defaultRange ); break;
        case "minimumRange": this.SetValue( minimumRangeProperty, m_pureAxeCore.minimumRange ); break;
        case "scrollMax": this.SetValue( scrollMaxPropertyKey, m_pureAxeCore.scrollMax ); break;
        case "calculatedScales": this.SetValue( calculatedScalesProperty, m_pureAxeCore.calculatedScales ); break;
        case "isAnimated": this.SetValue( isAnimatedProperty, m_pureAxeCore.isAnimated ); break;
        case "inverseScreenDirection": this.SetValue( inverseScreenDirectionProperty, m_pureAxeCore.inverseScreenDirection ); break;
        case "axeName": this.SetValue( axeNameProperty, m_pureAxeCore.axeName ); break;
        case "axeUnit": this.SetValue( axeUnitProperty, m_pureAxeCore.axeUnit ); break;
        case "absoluteScaleValues": this.SetValue( absoluteScaleValuesProperty, m_pureAxeCore.absoluteScaleValues ); break;
        // Any other property name throws, so a pure axe that reports a new property needs a
        // matching case here.
        default: throw new NotImplementedException();
      }
      m_bInPureAxeValueChanged = false;

      // Listeners get this wrapper as sender and the pure axe's original event args, after the
      // dependency property already holds the new value.
      this.axePropertyChanged?.Invoke(this, e);
    }

    public event System.ComponentModel.PropertyChangedEventHandler axePropertyChanged;

    /// <summary>
    /// Dependency-property to pure-axe direction. The callback is skipped when the change came from
    /// the pure axe; otherwise the new value is cast to the property's registered type and
    /// assigned. If the pure axe raises axePropertyChanged during that assignment, the nested
    /// handler copies the resulting value back into the dependency property under the flag, so this
    /// callback is not re-entered for it.
    /// </summary>
    private static void depPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      CAxeCore axeCore = (d as CAxeCore);

      if (axeCore.m_bInPureAxeValueChanged)
        return;

      axeCore.m_bInDepPropertyChanged = true;
      switch (e.Property.Name) {
        case "absoluteMin": axeCore.m_pureAxeCore.absoluteMin = (double)e.NewValue; break;
        case "absoluteRange": axeCore.m_pureAxeCore.absoluteRange = (double)e.NewValue; break;
        case "currentMin": axeCore.m_pureAxeCore.currentMin = (double)e.NewValue; break;
        case "currentRange": axeCore.m_pureAxeCore.currentRange = (double)e.NewValue; break;
        case "defaultMin": axeCore.m_pureAxeCore.defaultMin = (double)e.NewValue; break;
        case "defaultRange": axeCore.m_pureAxeCore.defaultRange = (double)e.NewValue; break;
        case "minimumRange": axeCore.m_pureAxeCore.minimumRange = (double)e.NewValue; break;
        // scrollMax and calculatedScales only ever flow from the pure axe: a scrollMax change
        // arriving here is rejected, and calculatedScales is set back to the pure axe's list.
        case "scrollMax": throw new NotSupportedException();
        case "calculatedScales":
          // The flag makes the reassignment below return early from this callback instead of
          // landing in this case again.
          axeCore.m_bInPureAxeValueChanged = true;
          axeCore.SetValue(calculatedScalesProperty, axeCore.m_pureAxeCore.calculatedScales);
          axeCore.m_bInPureAxeValueChanged = false;
          break;
        case "isAnimated": axeCore.m_pureAxeCore.isAnimated = (bool)e.NewValue; break;
        case "inverseScreenDirection": axeCore.m_pureAxeCore.inverseScreenDirection = (bool)e.NewValue; break;
        case "axeName": axeCore.m_pureAxeCore.axeName = (string)e.NewValue; break;
        case "axeUnit": axeCore.m_pureAxeCore.axeUnit = (string)e.NewValue; break;
        case "absoluteScaleValues": axeCore.m_pureAxeCore.absoluteScaleValues = (bool)e.NewValue; break;
        default: throw new NotImplementedException();
      }
      axeCore.m_bInDepPropertyChanged = false;
    }

    #endregion

    #region handling inPureValueChanged, to inform richtig
    /// <summary>
    /// True only while this class itself writes dependency properties from the pure axe;
    /// depPropertyChanged reads it to decide whether to forward a change.
    /// </summary>
    private bool m_bInPureAxeValueChanged = false;
    private bool m_bInDepPropertyChanged = false;
    #endregion handling inPureValueChanged, to inform richtig

    #region wrapping the pure object
    /// <summary>
    /// The plain CLR members below read and write the pure axe directly. Getters therefore reflect
    /// the pure axe even before its notice arrives. Setters update the matching dependency property
    /// only when the pure axe raises axePropertyChanged for the change.
    /// </summary>
    public double currentPrecition {
      get => (m_pureAxeCore.currentPrecition);
    }

    public bool isAnimated {
      get => (m_pureAxeCore.isAnimated);
      set => m_pureAxeCore.isAnimated = value;
    }
    /// <summary>
    /// Read-only here as well; scrollMax can only change inside the pure axe.
    /// </summary>
    public double scrollMax {
      get => (m_pureAxeCore.scrollMax);
    }
    public double absoluteMin {
      get => (m_pureAxeCore.absoluteMin);
      set => m_pureAxeCore.absoluteMin = value;
    }
    public double absoluteRange {
      get => (m_pureAxeCore.absoluteRange);
      set => m_pureAxeCore.absoluteRange = value;
    }
    public double currentMin {
      get => (m_pureAxeCore.currentMin);
      set => m_pureAxeCore.currentMin = value;
    }
    public double currentRange {
      get => (m_pureAxeCore.currentRange);
      set => m_pureAxeCore.currentRange = value;
    }
    public double defaultMin {
      get => (m_pureAxeCore.defaultMin);
      set => m_pureAxeCore.defaultMin = value;
    }
    public double defaultRange {
      get => (m_pureAxeCore.defaultRange);
      set => m_pureAxeCore.defaultRange = value;
    }
    public double minimumRange {
      get => (m_pureAxeCore.minimumRange);
      set => m_pureAxeCore.minimumRange = value;
    }
    public bool absoluteScaleValues {
      get => (m_pureAxeCore.absoluteScaleValues);
      set => m_pureAxeCore.absoluteScaleValues = value;
    }
    /// <summary>
    /// currentMax and absoluteMax exist only on the pure axe, with no dependency property behind
    /// them.
    /// </summary>
    public double currentMax {
      get => (m_pureAxeCore.currentMax);
    }
    public double absoluteMax {
      get => (m_pureAxeCore.absoluteMax);
    }
    public IList<double> calculatedScales {
      get => (m_pureAxeCore.calculatedScales);
    }
    public bool inverseScreenDirection {
      get => (m_pureAxeCore.inverseScreenDirection);
      set => m_pureAxeCore.inverseScreenDirection = value;
    }

    /// <summary>
    /// The virtual members let a subclass replace a calculation; the base versions pass every
    /// argument and out parameter straight to the pure axe.
    /// </summary>
    public virtual double convertValueToScreenValue(double a_fValue, double a_fScreenExtend) =>
        m_pureAxeCore.convertValueToScreenValue(a_fValue, a_fScreenExtend);

    public virtual double convertScreenValueToValue(double a_fScreenValue, double a_fScreenExtend) =>
        m_pureAxeCore.convertScreenValueToValue(a_fScreenValue, a_fScreenExtend);

    public string axeName {
      get => (m_pureAxeCore.axeName);
      set => m_pureAxeCore.axeName = value;
    }
    public string axeUnit {
      get => (m_pureAxeCore.axeUnit);
      set => m_pureAxeCore.axeUnit = value;
    }

    public bool applyNewScaleListIfDifferent(IList<double> a_newScales) =>
        m_pureAxeCore.applyNewScaleListIfDifferent(a_newScales);

    public virtual double calculateScale(int a_nMaxScales, double a_fRange, out int a_nFractionNr, out int a_nScalesCount) =>
        m_pureAxeCore.calculateScale(a_nMaxScales, a_fRange, out a_nFractionNr, out a_nScalesCount);

    public virtual List<double> getScalesArray(int a_nScaleCount, double a_fMin, double a_fRange, double a_fIntervall) =>
        m_pureAxeCore.getScalesArray(a_nScaleCount, a_fMin, a_fRange, a_fIntervall);

    public virtual IList<double> getFractions() => m_pureAxeCore.getFractions();

    protected virtual bool isFractionRecommended(double a_fScale, int a_nFractionNr) => m_pureAxeCore.isFractionRecommended(a_fScale, a_nFractionNr);

    public int currentScalesCount {
      get => (m_pureAxeCore.currentScalesCount);
    }
    public int maxScalesCount {
      get => (m_pureAxeCore.maxScalesCount);
      set => m_pureAxeCore.maxScalesCount = value;
    }

    public bool calculateCurrentScale(int a_nMaxValues, bool a_bApplyNewScales) =>
        m_pureAxeCore.calculateCurrentScale(a_nMaxValues, a_bApplyNewScales);

    public virtual int getCommaCountForValue(double a_fIntervall) =>
        m_pureAxeCore.getCommaCountForValue(a_fIntervall);

    public virtual int getCommaCountForScreenSize(double a_fScreenSize) =>
        m_pureAxeCore.getCommaCountForScreenSize(a_fScreenSize);

    public virtual string getFormatString(int a_nCommaCount) =>
        m_pureAxeCore.getFormatString(a_nCommaCount);

    public virtual string getFixedFormatNumber(double a_fValue, string a_strFixedFormat) =>
        m_pureAxeCore.getFixedFormatNumber(a_fValue, a_strFixedFormat);

    protected virtual string getLongestFormatString(int a_nMaxValues) =>
        m_pureAxeCore.getLongestFormatString(a_nMaxValues);

    public string getScaleNumberString(double a_fValue) =>
        m_pureAxeCore.getScaleNumberString(a_fValue);

    public string getMarkNumberString(double a_fValue, double a_fScreenSize) =>
        m_pureAxeCore.getMarkNumberString(a_fValue, a_fScreenSize);

    public string getMaxLengthNumberString(double a_fValue, int a_nMaxValues) =>
        m_pureAxeCore.getMaxLengthNumberString(a_fValue, a_nMaxValues);

    public virtual string getNumberStringWithFormat(double a_fValue, string a_strFormat) =>
        m_pureAxeCore.getNumberStringWithFormat(a_fValue, a_strFormat);

    /// <summary>
    /// These explicit implementations serve callers that hold an IAxeCore. They call the pure axe
    /// directly, so a subclass override of the protected virtual method of the same name is not
    /// used on that path.
    /// </summary>
    bool IAxeCore.isFractionRecommended(double a_fScale, int a_nFractionNr) =>
        m_pureAxeCore.isFractionRecommended(a_fScale, a_nFractionNr);

    string IAxeCore.getLongestFormatString(int a_nMaxValues) =>
        m_pureAxeCore.getLongestFormatString(a_nMaxValues);

    /// <summary>
    /// Resets the pure axe; the dependency properties follow only as far as the pure axe reports
    /// each change through axePropertyChanged.
    /// </summary>
    public void setToDefault() { m_pureAxeCore.setToDefault(); }
    #endregion wrapping the pure object
  }
}
