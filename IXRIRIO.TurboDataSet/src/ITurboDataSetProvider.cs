using System.IO;

namespace IXRIRIO.TurboDataSet
{
    /// <summary>
    /// File access of CTurboDataSet: the XML files themselves and the binary cache beside them,
    /// from which large tables are loaded on first use.
    /// </summary>
    public interface ITurboDataSetProvider
    {
        bool isFileAvailable(string a_strFile);
        Stream openStreamForReading(string a_strFilename);
        Stream openStreamForWriting(string a_strFilename);
        bool isFileCached(string a_strFilename);
        Stream openBinaryCacheStreamForReading(string a_strFilename);
        Stream openBinaryCacheStreamForWriting(string a_strFilename);
        void closeBinaryCacheStreamForWriting(string a_strFilename);
        /// <summary>
        /// Files smaller than this many bytes are not cached.
        /// </summary>
        int cacheItemSizeLimit { get; }
        /// <summary>
        /// Tables whose rows take more than this many bytes in the cache are loaded on first use.
        /// </summary>
        int delayLoadCacheSizeLimit { get; }
    }
}
