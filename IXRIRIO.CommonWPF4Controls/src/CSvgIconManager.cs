/*
 * Lets the shared icon manager load .svg files: the registered loader converts the file to a WPF
 * Drawing with SharpVectors, keeping text as text, and wraps it in a DrawingImage.
 */
using System.Windows.Media;

namespace IXRIRIO.CommonWPF4Controls
{
  public static class CSvgIconManager
  {
    public static void registerSvgIconLoader()
    {
      CommonWPFControls.CIconManager.registerImageLoader(CommonWPFControls.CIconManager.TImageLoader.svg, loadSvgImage, ".svg");
    }

    static ImageSource loadSvgImage(string a_strFullPath)
    {
      var settings = new SharpVectors.Renderers.Wpf.WpfDrawingSettings
      {
        IncludeRuntime = true,
        TextAsGeometry = false
      };

      var reader = new SharpVectors.Converters.FileSvgReader(settings);
      return new DrawingImage(reader.Read(a_strFullPath));
    }
  }
}
