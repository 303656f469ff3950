/*
 * Shows several SIF component GUIs as tabs of one TabControl, one tab per entry of
 * dataCore.sifComponentsInformation. Three dataCore events each lead to updateTabHeaders, which
 * rewrites every header as the short name plus an asterisk while that component's data core is
 * modified. Dispose detaches the same three handlers before the base cleanup.
 */
namespace IXRIRIO.TrovisCommonSIF {
  using System;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Threading;
  using StandardTrovisCommonSIF;
  using TrovisCommonSIF;
  using IXRIRIO.Common;
  
  public class CMultiSIF_WPFTabGUI : CMultiSIF_WPFGUI { // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
    // ══════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    // attributes & properties ════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    TabControl m_tabControl = null;
    
    private void dataCore_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      // Other property names are ignored; only a change of isModified can alter the asterisk
      // marks.
      if(e.PropertyName == "isModified")
        updateTabHeaders();
      
      return;
    }

    private void dataCore_UpdateFromSIFExecuted(object sender, EventArgs e) {
      updateTabHeaders();
      return;
    }

    private void dataCore_UpdateToSIFExecuted(object sender, EventArgs e) {
      updateTabHeaders();
      return;
    }
    //  ════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    // overrides ═══════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    protected override FrameworkElement createGuiObject() {
      m_tabControl = new TabControl();
      
      // Tabs are added in enumeration order, the same index order updateTabHeaders uses to pair
      // entries with tab items.
      foreach(CMultiSIFComponentsInfo v_info in dataCore.sifComponentsInformation) {
        var childGui = createGuiChild(v_info);
        m_tabControl.Items.Add(new TabItem() { Header = v_info.sifShortName, Content = childGui.guiObject });
      }
      
      // Handlers are attached only after every tab item exists, so a refresh they trigger finds
      // each index present.
      dataCore.PropertyChanged += dataCore_PropertyChanged;
      dataCore.UpdateFromSIFExecuted += dataCore_UpdateFromSIFExecuted;
      dataCore.UpdateToSIFExecuted += dataCore_UpdateToSIFExecuted;
      
      return m_tabControl;
    }
    //  ───────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────────
    public override void Dispose() {
      // Detaching stops dataCore from holding references to this GUI and calling updateTabHeaders
      // after disposal.
      dataCore.PropertyChanged -= dataCore_PropertyChanged;
      dataCore.UpdateFromSIFExecuted -= dataCore_UpdateFromSIFExecuted;
      dataCore.UpdateToSIFExecuted -= dataCore_UpdateToSIFExecuted;
      
      base.Dispose();
    }
    //  ════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════

    
    //  ════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    // methods ═════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    private void updateTabHeaders() {
      invokeObject.invoke(new Action(() => {
        for(var v_i = 0; v_i < sifGuiChildren.Count; ++v_i) {
          // Index v_i must name the same component in sifGuiChildren, sifComponentsInformation and
          // the tab items.
          var v_info   = dataCore.sifComponentsInformation.ElementAt(v_i);
          var v_tabItem = (TabItem)m_tabControl.Items[v_i];
          
          // Resetting to the plain short name first keeps asterisks from piling up: a modified
          // "Valve" stays "Valve*" on every refresh, never "Valve**".
          v_tabItem.Header = v_info.sifShortName;
          if(v_info.sifDataCore.isModified) {
            v_tabItem.Header = v_tabItem.Header?.ToString() + "*";
          }
        }
        return;
      }));
    }
    //  ════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
  } // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
} // namespace
