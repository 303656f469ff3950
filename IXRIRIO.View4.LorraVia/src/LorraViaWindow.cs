/*
 * Provides the docked window the host displays. The constructor builds the export view right away
 * with the command-line arguments, so an automatic export can start as soon as the host creates
 * the window. The title joins the translated add-on title and the three-field version. A language
 * change rebuilds the title and raises PropertyChanged for it.
 */
using IXRIRIO.Common;
using IXRIRIO.CoreObjects;
using IXRIRIO.GARNOTEC;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia.Resources;
using System;
using System.ComponentModel;
using System.Windows;

namespace IXRIRIO.View4.LorraVia
{
    /// <summary>
    /// Implements the window for the add-on.
    /// </summary>
    internal class LorraViaWindow : LorraViaItem, IAddOnWindow, INotifyPropertyChanged
    {
        private const string LORRAVIA_WINDOW_GUID = "E220FE75-111D-4F37-B123-7C499E7B0CD8";

        private string m_windowTitle;

        public LorraViaWindow(IBaseDatabase a_baseDatabase, LorraViaCommandLineArguments a_addOnCommandLineArguments) : base(a_baseDatabase)
        {

            m_windowTitle = LorraViaResources.LanguageManager.getString("AddOnTitle") + (" " + LorraVia.GetAddOnVersionText(3));
            frameworkElement = CreateExportView(a_addOnCommandLineArguments);

        }

        internal override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            windowTitle = LorraViaResources.LanguageManager.getString("AddOnTitle") + (" " + LorraVia.GetAddOnVersionText(3));
        }

        /// <summary>
        /// The constant string is parsed into a new Guid on each read.
        /// </summary>
        public Guid guid => new Guid(LORRAVIA_WINDOW_GUID);

        public TDockSituations defaultDock => TDockSituations.DSSNEW;

        public TDockSituations allowedDocking => TDockSituations.DSS_ALL;

        public Guid mergeWithWindow => Guid.Empty;

        public int order => 0;

        public object frameworkElement { get; private set; }

        public string windowTitle
        {
            get => m_windowTitle;
            set
            {
                // Assigning the same title again raises no PropertyChanged.
                if (m_windowTitle != value)
                {
                    m_windowTitle = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(windowTitle)));
                }
            }
        }

        public TSize requestedSize => new TSize(300, 300);

        public event EventHandler visiblityRequestedEvent;

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaiseVisiblityRequestedEvent() => visiblityRequestedEvent?.Invoke(this, EventArgs.Empty);
    }
}
