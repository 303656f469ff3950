namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// The strings shared by the common controls (OK, Cancel, the wizard buttons, the zoom and
    /// color dialogs). Callers switch its language together with their own.
    /// </summary>
    public static class CWPFCommonLanguages
    {
        public static CWPFLanguageResourceManager rm { get; } = new CWPFLanguageResourceManager("CommonWPFControlsLanguages.xml");
    }
}
