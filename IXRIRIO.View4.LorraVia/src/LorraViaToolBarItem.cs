/*
 * Adds a tool bar button that opens the standalone export window when clicked. Its tooltip follows
 * database language changes. The button shows the export icon at a height of 24. Clicking it calls
 * OpenAddOnWindow without arguments, so no automatic export starts from here.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia.Resources;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.LorraVia
{
    internal class LorraViaToolBarItem : LorraViaItem, IAddOnToolBarItem, INotifyPropertyChanged
    {
        private Button m_toolBarButton;

        public LorraViaToolBarItem(IBaseDatabase a_baseDatabase) : base(a_baseDatabase)
        {
            m_toolBarButton = new Button
            {
                Content = new Image { Source = LorraViaResources.ExportDataIcon, Height = 24 },
                Name = "m_ctrlRenvirexExportToolBarItem2",
                ToolTip = LorraViaResources.LanguageManager.getString("AddOnTitle"),
            };

            m_toolBarButton.Click += (sender, e) => OpenAddOnWindow();
        }

        /// <summary>
        /// The base class retranslates the export view first, and then the tooltip text is
        /// refreshed.
        /// </summary>
        internal override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            m_toolBarButton.ToolTip = LorraViaResources.LanguageManager.getString("AddOnTitle");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string nextName => null;

        public int nextOffset => 0;

        public int order => 2500;

        public object toolBarItem => m_toolBarButton;

        /// <summary>
        /// The tool bar name is taken from the button's Name, so renaming the button changes what
        /// the host receives.
        /// </summary>
        public string toolBarName => m_toolBarButton.Name;

        public string toolBarTitle => "RenvirexExportToolBar";

        private void OnPropertyChanged(string a_propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_propertyName));
    }
}
