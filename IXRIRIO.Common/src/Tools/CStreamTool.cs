using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;

namespace IXRIRIO.Common.Tools
{
  /// <summary>
  /// This class provides methods for copying, encrypting / decrypting, handling of paths, files, and directories.
  /// </summary>
  [Obsolete("Use \"IXRIRIO.Common.TypeExtensions.CStreamTypeExtensions\" instead!")]
  public static class CStreamTool
  {
    #region method zipFilesToStream

    /// <summary>
    /// Zips the specified files to the specified stream.
    /// </summary>
    /// <param name="a_strFileNames">
    /// A list of the files to be zipped.
    /// </param>
    /// <param name="a_stream">The target stream.</param>
    [DebuggerStepThrough]
    public static void zipFilesToStream(string[] a_strFileNames,
                                        Stream a_stream)
    {
      // Seeks the target back to its start by default.
      zipFilesToStream(a_strFileNames, a_stream, true);
    }

    /// <summary>
    /// Zips the specified files to the specified stream.
    /// </summary>
    /// <param name="a_strFileNames">
    /// A list of the files to be zipped.
    /// </param>
    /// <param name="a_stream">The target stream.</param>
    /// <param name="a_bSeekTargetStreamToBegin">
    /// If true after zipping the write pointer of the target stream is set to the begin
    /// of the target stream.
    /// </param>
    public static void zipFilesToStream(string[] a_strFileNames,
                                        Stream a_stream,
                                        bool a_bSeekTargetStreamToBegin)
    {
      // create a zip output stream from the passed stream
      using (ZipOutputStream zipOutputStream = new ZipOutputStream(a_stream))
      {
        // The caller's stream stays open after the zip stream is disposed.
        zipOutputStream.IsStreamOwner = false;
        // Level 9 is the highest compression level.
        zipOutputStream.SetLevel(9);

        // add the files to the zip output stream
        foreach (string strFileName in a_strFileNames)
        {
          addItemToZipOutputStream(zipOutputStream, strFileName);
        }

        // Finish writes the archive's central directory. The seek below must come after it, or the
        // archive would still be incomplete when the caller reads it.
        zipOutputStream.Finish();
        
        // set the stream position to it's begin
        if (a_bSeekTargetStreamToBegin)
        {
          // Requires a seekable target stream.
          a_stream.Seek(0, SeekOrigin.Begin);
        }
      }
    }

    #endregion method zipFilesToStream

    #region private helper method addItemToZipOutputStream

    /// <summary>
    /// Adds an item to the zip output stream.
    /// </summary>
    /// <param name="a_zipOutputStream">The zip output stream.</param>
    /// <param name="a_strItemName">The item name.</param>
    private static void addItemToZipOutputStream(ZipOutputStream a_zipOutputStream, string a_strItemName)
    {
      // check if an item is a directory
      if (Directory.Exists(a_strItemName))
      {
        // enumerate all the files and directories
        List<string> items = new List<string>();
        // Files are written before subdirectories, and subdirectories are descended into
        // recursively.
        items.AddRange(Directory.GetFiles(a_strItemName));
        items.AddRange(Directory.GetDirectories(a_strItemName));

        // Without its own entry, an empty directory would vanish from the archive. The entry uses
        // the current time because there is no file time to take.
        if (items.Count == 0)
        {
          // empty directory!
          ZipEntry zipEntry = new ZipEntry(a_strItemName);
          zipEntry.DateTime = DateTime.Now;
          a_zipOutputStream.PutNextEntry(zipEntry);
          return;
        }

        foreach (string strItem in items)
        {
          // recursive call
          addItemToZipOutputStream(a_zipOutputStream, strItem);
        }
      }
      else
      {
        using (FileStream fileStream = File.OpenRead(a_strItemName))
        {
          // add an entry for a file
          ZipEntry zipEntry = new ZipEntry(ZipEntry.CleanName(a_strItemName));
          // ZipEntry.CleanName removes the drive and leading separators and uses forward slashes,
          // e.g. "C:\d\a.txt" becomes "d/a.txt".
          zipEntry.DateTime = File.GetLastWriteTime(a_strItemName);
          // The size is set before PutNextEntry, so the entry header carries it.
          zipEntry.Size = new FileInfo(a_strItemName).Length;
          a_zipOutputStream.PutNextEntry(zipEntry);

          // copy the file content into the zip
          copyStreamContentToStream(fileStream, a_zipOutputStream, false);
        }
      }
    }

    #endregion private helper method addItemToZipOutputStream

    #region copyStreamContentToStream

    /// <summary>
    /// Copies the stream content to stream.
    /// </summary>
    /// <param name="a_sourceStream">The source stream.</param>
    /// <param name="a_targetStream">The target stream.</param>
    [DebuggerStepThrough]
    public static void copyStreamContentToStream(Stream a_sourceStream, Stream a_targetStream)
    {
      copyStreamContentToStream(a_sourceStream, a_targetStream, true);
    }

    /// <summary>
    /// Copies the stream content to stream.
    /// </summary>
    /// <param name="a_sourceStream">The source stream.</param>
    /// <param name="a_targetStream">The target stream.</param>
    /// <param name="a_bSeekTargetStreamToBegin">
    /// Set true to seek the stream to it's begin after copying, false otherwise.
    /// </param>
    public static void copyStreamContentToStream(Stream a_sourceStream, Stream a_targetStream, bool a_bSeekTargetStreamToBegin)
    {
      // Compares references only. Reading from and writing to the same instance would consume the
      // data being written.
      if (a_sourceStream == a_targetStream)
      {
        throw new ArgumentException("The source and target stream are identical!");
      }

      // Copies in chunks of 2048 bytes. A 5000-byte source is read as 2048, 2048, 904 and then 0
      // bytes, which ends the loop.
      const int _SUCC_READ_AND_WRITE_BUFFER_SIZ = 2048;
      byte[] buffer = new byte[_SUCC_READ_AND_WRITE_BUFFER_SIZ];

      int nBytesPerRead = 0;
      do
      {
        // Read may return fewer bytes than requested; only 0 marks the end of the source.
        nBytesPerRead = a_sourceStream.Read(buffer, 0, buffer.Length);
        if (nBytesPerRead > 0)
        {
          a_targetStream.Write(buffer, 0, nBytesPerRead);
        }
      } while (nBytesPerRead > 0);

      if (a_bSeekTargetStreamToBegin)
      {
        // Requires a seekable target stream.
        a_targetStream.Seek(0, SeekOrigin.Begin);
      }
    }

    #endregion copyStreamContentToStream

    #region decryptStreamContentToStream

    /// <summary>
    /// Decrypts the stream content and write it into a targetstream.
    /// </summary>
    /// <param name="a_encryptedStream">The stream containing the encrypted data.</param>
    /// <param name="a_decryptedStream">The target stream containing the decrypted data after the function returns.</param>
    [DebuggerStepThrough]
    public static void decryptStreamContentToStream(Stream a_encryptedStream, Stream a_decryptedStream)
    {
      decryptStreamContentToStream(a_encryptedStream, a_decryptedStream, true);
    }

    /// <summary>
    /// Decrypts the stream content and write it into a targetstream.
    /// </summary>
    /// <param name="a_encryptedStream">The stream containing the encrypted data.</param>
    /// <param name="a_decryptedStream">The target stream containing the decrypted data after the function returns.</param>
    /// <param name="a_bSeekTargetStreamToBegin">
    /// Set true to seek the stream to it's begin after copying, false otherwise.
    /// </param>
    public static void decryptStreamContentToStream(Stream a_encryptedStream, Stream a_decryptedStream, bool a_bSeekTargetStreamToBegin)
    {
      TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
      // Uses the same key and initialization vector as encryptStreamContentToStream, so data
      // round-trips only between these two methods.
      var cryptoTransform = tripleDESCryptoServiceProvider.CreateDecryptor(ENCRYPTION_KEY, ENCRYPTION_INIT_VECTOR);

      // Disposing this CryptoStream also closes the encrypted source stream, unlike the encryption
      // method, which leaves its target open.
      using (CryptoStream cryptoStream = new CryptoStream(a_encryptedStream, cryptoTransform, CryptoStreamMode.Read))
      {
        // Padding is checked at the end of the data; corrupt input throws CryptographicException.
        copyStreamContentToStream(cryptoStream, a_decryptedStream, a_bSeekTargetStreamToBegin);
      }
    }

    #endregion decryptStreamContentToStream

    #region encryptStreamContentToStream

    /// <summary>
    /// Encrypts the stream content and write it into a targetstream.
    /// </summary>
    /// <param name="a_decryptedStream">The stream containing the decrypted data.</param>
    /// <param name="a_encryptedStream">The target stream containing the encrypted data after the function returns.</param>
    [DebuggerStepThrough]
    public static void encryptStreamContentToStream(Stream a_decryptedStream, Stream a_encryptedStream)
    {
      encryptStreamContentToStream(a_decryptedStream, a_encryptedStream, true);
    }

    /// <summary>
    /// Encrypts the stream content and write it into a targetstream.
    /// </summary>
    /// <param name="a_decryptedStream">The stream containing the decrypted data.</param>
    /// <param name="a_encryptedStream">The target stream containing the encrypted data after the function returns.</param>
    /// <param name="a_bSeekTargetStreamToBegin">
    /// Set true to seek the stream to it's begin after copying, false otherwise.
    /// </param>
    public static void encryptStreamContentToStream(Stream a_decryptedStream, Stream a_encryptedStream, bool a_bSeekTargetStreamToBegin)
    {
      TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
      var cryptoTransform = tripleDESCryptoServiceProvider.CreateEncryptor(ENCRYPTION_KEY, ENCRYPTION_INIT_VECTOR);

      // the target stream is left open for the caller
      using (CryptoStream cryptoStream = new CryptoStream(a_encryptedStream, cryptoTransform, CryptoStreamMode.Write, true))
      {
        // Passes false because the crypto stream cannot seek.
        copyStreamContentToStream(a_decryptedStream, cryptoStream, false);
        // Writes the padded last block; without it, the final 8-byte block would be missing. For
        // example, 20 input bytes encrypt to 24, and 16 bytes to 24 as well, because a full
        // padding block is added.
        cryptoStream.FlushFinalBlock();

        // set the stream position at it's begin
        if (a_bSeekTargetStreamToBegin)
        {
          // The seek runs after the final block was written, so the caller reads the complete
          // ciphertext.
          a_encryptedStream.Seek(0, SeekOrigin.Begin);
        }
      }
    }

    #endregion encryptStreamContentToStream

    #region loadFileContentToStream

    /// <summary>
    /// Loads the file content to stream.
    /// </summary>
    /// <param name="a_strFileName">Name of the file to open.</param>
    /// <param name="a_stream">The target stream.</param>
    [DebuggerStepThrough]
    public static void loadFileContentToStream(string a_strFileName, Stream a_stream)
    {
      // Seeks the target back to its start by default.
      loadFileContentToStream(a_strFileName, a_stream, true);
    }

    /// <summary>
    /// Loads the file content to stream.
    /// </summary>
    /// <param name="a_strFileName">Name of the file to open.</param>
    /// <param name="a_stream">The target stream.</param>
    /// <param name="a_bSeekTargetStreamToBegin">
    /// Set true to seek the stream to it's begin after copying, false otherwise.
    /// </param>
    public static void loadFileContentToStream(string a_strFileName, Stream a_stream, bool a_bSeekTargetStreamToBegin)
    {
      // The source file is opened read-only and closed once the copy is done.
      using (FileStream fileStream = File.OpenRead(a_strFileName))
      {
        copyStreamContentToStream(fileStream, a_stream, a_bSeekTargetStreamToBegin);
      }
    }

    #endregion loadFileContentToStream
    #region ENCRYPTION_KEY hidden

    /// <summary>
    /// Encryption key (placeholder).
    /// </summary>
    private static readonly byte[] ENCRYPTION_KEY = { 1, 2, 3, 4, 5, 6, 7, 8,
                                                      9, 10, 11, 12, 13, 14, 15, 16,
                                                      17, 18, 19, 20, 21, 22, 23, 24 };

    #endregion ENCRYPTION_KEY hidden
    #region ENCRYPTION_INIT_VECTOR hidden

    /// <summary>
    /// Encryption initialization vector (placeholder).
    /// </summary>
    private static readonly byte[] ENCRYPTION_INIT_VECTOR = { 1, 2, 3, 4, 5, 6, 7, 8 };
    #endregion ENCRYPTION_INIT_VECTOR hidden
  }
}
