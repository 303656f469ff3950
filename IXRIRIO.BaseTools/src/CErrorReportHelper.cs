using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace IXRIRIO.BaseTools
{
    /// <summary>
    /// Error report of PureBaseTools plus the screenshot that the crash dialogs can mail with it.
    /// </summary>
    public static class CErrorReportHelper
    {
        public static String generateErrorReport(Exception a_Exception)
        {
            return IXRIRIO.PureBaseTools.CErrorReportHelper.generateErrorReport(a_Exception);
        }

        public static String generateScreenShotFile()
        {
            return generateScreenShotFile(Guid.NewGuid());
        }

        /// <summary>
        /// Saves all screens as Personal\Screenshot_&lt;Guid "N"&gt;.png and returns the path; null
        /// when no screenshot could be taken. The caller deletes the file.
        /// </summary>
        public static String generateScreenShotFile(Guid a_crashGuid)
        {
            try
            {
                Rectangle bounds = SystemInformation.VirtualScreen;
                String strFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Screenshot_" + a_crashGuid.ToString("N") + ".png");
                using (Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                    }
                    bitmap.Save(strFilename, ImageFormat.Png);
                }
                return strFilename;
            }
            catch
            {
                return null;
            }
        }
    }
}
