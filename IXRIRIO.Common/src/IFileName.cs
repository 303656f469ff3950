namespace IXRIRIO.Common
{
    /// <summary>
    /// An object whose data is loaded from and saved to one file.
    /// </summary>
    public interface IFileName
    {
        string AbsoluteFileName { get; }

        string FileExtension { get; }

        string FileName { get; }

        void Load(string a_fileName);

        void Save();

        void Save(string a_fileName, string a_turboDatasetName = null);
    }
}
