/*
 * Gives the data-set code access to files on the local disk, and keeps a binary cache beside each
 * source file at the same path with a "tmp" extension. A cache counts as current only when its
 * last write time equals the source's. closeBinaryCacheStreamForWriting creates that match by
 * stamping the source's time onto the cache. So a cache is written with
 * openBinaryCacheStreamForWriting, then its content, then closeBinaryCacheStreamForWriting,
 * because a write after the stamp would move the cache's time again.
 */
using System;
using System.IO;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TurboDataSet
{
    public class CWindowsTurboDataSetProvider : ITurboDataSetProvider
    {
        public bool isFileCached(string a_strFilename)
        {
            string cacheFile = getBinaryCacheFileName(a_strFilename);

            // Any later write to the source moves its time away from the cache's, so the cache
            // then reads as stale.
            return (File.Exists(cacheFile) && File.GetLastWriteTime(cacheFile) == File.GetLastWriteTime(a_strFilename));
        }

        public Stream openBinaryCacheStreamForReading(string a_strFilename)
        {
            return File.OpenRead(getBinaryCacheFileName(a_strFilename));
        }

        public Stream openStreamForReading(string a_strFilename)
        {
            return File.OpenRead(a_strFilename);
        }

        public int cacheItemSizeLimit
        {
            get { return 1000; }
        }

        public int delayLoadCacheSizeLimit
        {
            get { return 8192; }
        }

        private string getBinaryCacheFileName(string a_strFilename)
        {
            // Sicherheitshalber haben wir das einmal abgefangen. Der Aufruf von openBinaryCacheStreamForWriting 
            // koennte sonst beim Loeschden der .tmp Datei die Quelldatei mitlöschen.

            if (a_strFilename.ToLowerInvariant().EndsWith(".tmp"))
                throw new InvalidOperationException();

            // For example "data\table.csv" becomes "data\table.tmp"; the check above ignores case,
            // so "TABLE.TMP" is rejected too.
            return Path.ChangeExtension(a_strFilename, "tmp");
        }

        public Stream openBinaryCacheStreamForWriting(string a_strFilename)
        {
            string cacheFile = getBinaryCacheFileName(a_strFilename);

            if (File.Exists(cacheFile))
            {
                // Deleting first matters because the previous cache was marked hidden, and Windows
                // refuses to overwrite a hidden file in place.
                File.Delete(cacheFile);
            }

            return File.Create(cacheFile, 65536);
        }

        public void closeBinaryCacheStreamForWriting(string a_strFilename)
        {
            string cacheFile = getBinaryCacheFileName(a_strFilename);

            // Versteckt. Solange musste der Stream offen gehalten werden
            File.SetAttributes(cacheFile, FileAttributes.Hidden);

            // Dirty Bit wird hiermit gesetzt.
            DateTime fileTime = File.GetLastWriteTime(a_strFilename);
            File.SetLastWriteTime(cacheFile, fileTime);
        }

        public bool isFileAvailable(string a_strFile)
        {
            return File.Exists(a_strFile);
        }

        public Stream openStreamForWriting(string a_strFilename)
        {
            return File.Create(a_strFilename);
        }
    }
}
