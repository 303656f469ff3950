namespace IXRIRIO.Common
{
    /// <summary>
    /// A file whose content is a turbo data set (TurboDataSetFileBase).
    /// </summary>
    public interface ITurboDataSetFileBase
    {
    }
}
