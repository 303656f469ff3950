namespace IXRIRIO.TrovisCommonSIF {
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using IXRIRIO.StandardTrovisCommonSIF;
  using IXRIRIO.TV4Interfaces;

  /// <summary>
  /// Base of the views of a multi SIF: one child view per SIF component, shown and hidden with it.
  /// </summary>
  public abstract class CMultiSIF_WPFGUI : CBaseSifWPFGui<CMultiSIF> { // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
    protected List<IfSIF4GUI> sifGuiChildren { get; } = new List<IfSIF4GUI>();

    /// <summary>
    /// The view of a component; null leaves the creation to the GUI type named by the component
    /// (a class of that name in the named assembly).
    /// </summary>
    protected virtual IfSIF4GUI onCreateGuiChild(CMultiSIFComponentsInfo a_multiSifComponentsInfo) {
      return null;
    }

    protected IfSIF4GUI createGuiChild(CMultiSIFComponentsInfo a_info) {
      IfSIF4GUI gui = onCreateGuiChild(a_info);
      if(gui == null) {
        Assembly assembly = Assembly.Load(Path.GetFileNameWithoutExtension(a_info.sifAssemblyName));
        gui = (IfSIF4GUI)Activator.CreateInstance(assembly.GetTypes().First(t => t.Name == a_info.sifGuiTypeName));
      }
      gui.IfSIF4DataCore = a_info.sifDataCore;
      sifGuiChildren.Add(gui);
      return gui;
    }

    public override void show() {
      base.show();
      foreach(IfSIF4GUI child in sifGuiChildren)
        child.show();
    }

    public override void hide() {
      foreach(IfSIF4GUI child in sifGuiChildren)
        child.hide();
      base.hide();
    }

    public override void Dispose() {
      foreach(IDisposable child in sifGuiChildren.OfType<IDisposable>())
        child.Dispose();
      sifGuiChildren.Clear();
      base.Dispose();
    }
  } // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
} // namespace
