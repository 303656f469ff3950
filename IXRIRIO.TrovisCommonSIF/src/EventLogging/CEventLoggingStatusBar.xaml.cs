/*
 * Code-behind for a status bar whose contents come from its XAML; the class adds no behaviour of
 * its own beyond loading that markup.
 */
namespace IXRIRIO.TrovisCommonSIF.EventLogging {
  using System.Windows.Controls.Primitives;
  
  public partial class CEventLoggingStatusBar : StatusBar { // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
    // ══════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    // constructor ═════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
    public CEventLoggingStatusBar() {
      // Loads the XAML-declared children; without this call the bar would show none of them.
      InitializeComponent();
    }
    //  ════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════════
  } // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
} // namespace
