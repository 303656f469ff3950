using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TurboDataSet;

using System;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXRIRIO.View4.LorraVia.Resources
{
    /// <summary>
    /// The add-on's texts (LorraViaLanguages.xml next to the add-on) and its icon. The views use
    /// LanguageManager; the export logic reads its texts through Texts, which follows every
    /// language set on LanguageManager and needs no WPF.
    /// </summary>
    public static class LorraViaResources
    {
        public static CWPFLanguageResourceManager LanguageManager => WPFHolder.LanguageManager;

        public static ImageSource ExportDataIcon => WPFHolder.ExportDataIcon;

        internal static CBaseLanguageResourceManager Texts { get; } = new CBaseLanguageResourceManager(LanguageTable);

        private static CTurboDataTable LanguageTable
        {
            get
            {
                var dataSet = new CTurboDataSet();
                dataSet.readXml(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "LorraViaLanguages.xml"));
                return dataSet.getTable(0);
            }
        }

        /// <summary>
        /// Holds what needs WPF; created on first use only.
        /// </summary>
        private static class WPFHolder
        {
            public static readonly CWPFLanguageResourceManager LanguageManager = createLanguageManager();

            public static readonly ImageSource ExportDataIcon = new BitmapImage(new Uri("pack://application:,,,/LorraVia;component/Resources/ExportData.png"));

            private static CWPFLanguageResourceManager createLanguageManager()
            {
                var languageManager = new CWPFLanguageResourceManager(LanguageTable);
                languageManager.setLanguage(Texts.getLanguage());
                languageManager.languageChangedEvent += (sender, e) => Texts.setLanguage(languageManager.getLanguage());
                return languageManager;
            }
        }
    }
}
