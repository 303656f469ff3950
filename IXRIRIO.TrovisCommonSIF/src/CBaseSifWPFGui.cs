namespace IXRIRIO.TrovisCommonSIF {
  using System;
  using System.Windows;
  using IXRIRIO.PureBaseTools;
  using IXRIRIO.StandardTrovisCommonSIF;
  using IXRIRIO.TV4Interfaces;

  /// <summary>
  /// Base of the WPF views of a SIF: it is handed its data core by the kernel, builds its
  /// element once on first use, and tells the data core when it is shown or hidden, which starts
  /// or stops the data core's online reading.
  /// </summary>
  public abstract class CBaseSifWPFGui<T> : IfSIF4GUI, IDisposable where T : CBaseSIFDataCore { // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
    FrameworkElement m_guiObject = null;

    public T dataCore { get; private set; }

    public IfSIF4DataCore IfSIF4DataCore {
      get { return dataCore; }
      set {
        dataCore = (T)value;
        dataCore.SIFGui = this;
      }
    }

    public IInvokeObject invokeObject {
      get { return dataCore.invokeObject; }
    }

    public object guiObject {
      get {
        if(m_guiObject == null)
          m_guiObject = createGuiObject();
        return m_guiObject;
      }
    }

    public bool isVisible { get; private set; }

    protected abstract FrameworkElement createGuiObject();

    public virtual void show() {
      isVisible = true;
      dataCore.verifyOnlineMode();
    }

    public virtual void hide() {
      isVisible = false;
      dataCore.verifyOnlineMode();
    }

    public virtual object getMinPrintSize() {
      return new Size(0, 0);
    }

    public virtual void print(object a_graphics, object a_rect) {
    }

    public virtual void Dispose() {
      if(dataCore != null && dataCore.SIFGui == this)
        dataCore.SIFGui = null;
    }
  } // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
} // namespace
