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
    /// The add-on's texts (LorraViaLanguages.xml) and its icon.
    /// </summary>
    public static class LorraViaResources
    {
        /// <summary>
        /// Read from LorraViaLanguages.xml next to the add-on.
        /// </summary>
        public static CWPFLanguageResourceManager LanguageManager { get; } = createLanguageManager();

        public static ImageSource ExportDataIcon => ExportDataIconHolder.Icon;

        private static CWPFLanguageResourceManager createLanguageManager()
        {
            var dataSet = new CTurboDataSet();
            dataSet.readXml(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "LorraViaLanguages.xml"));
            return new CWPFLanguageResourceManager(dataSet.getTable(0));
        }

        /// <summary>
        /// Loads the icon on first use only.
        /// </summary>
        private static class ExportDataIconHolder
        {
            public static readonly ImageSource Icon = new BitmapImage(new Uri("pack://application:,,,/LorraVia;component/Resources/ExportData.png"));
        }
    }
}
