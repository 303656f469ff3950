using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;

using ICSharpCode.SharpZipLib.Zip;

namespace IXRIRIO.Common.TypeExtensions
{
    /// <summary>
    /// Provides extension methods for class <see cref="Stream">.
    /// </summary>
    public static class CStreamTypeExtensions
    {
        #region Constants

        static readonly byte[] ENCRYPTION_KEY = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24 };

        static readonly byte[] ENCRYPTION_INIT_VECTOR = new byte[] { 0x00,0x01,0x02,0x03,0x04,0x05,0x06,0x07 };

        #endregion // Constants

        /// <summary>
        /// Adds the content of a file to a stream.
        /// </summary>
        /// <param name="a_stream">
        /// The stream.
        /// </param>
        /// <param name="a_strFileName">
        /// The name of the file that shall be added to the stream.
        /// </param>
        [DebuggerStepThrough]
        public static void addFileContent
        (
          this Stream a_stream,
          string      a_strFileName
        )
        {
            addFileContent(a_stream, a_strFileName, true);
        }

        /// <summary>
        /// Adds the content of a file to a stream.
        /// </summary>
        /// <param name="a_stream">
        /// The stream.
        /// </param>
        /// <param name="a_strFileName">
        /// The name of the file that shall be added to the stream.
        /// </param>
        /// <param name="a_bSeekTargetStreamToBegin">
        /// A flag indicating whether the stream that shall be extended shall be positioned at its first byte or
        /// lefts the stream position as it is.
        /// </param>
        public static void addFileContent
        (
          this Stream a_stream,
          string      a_strFileName,
          bool        a_bSeekTargetStreamToBegin
        )
        {
            // The file is read from its start and closed after copying. The target position
            // follows the flag.
            using (FileStream resourceFile = File.OpenRead(a_strFileName))
            {
                resourceFile.copyTo(a_stream, a_bSeekTargetStreamToBegin);
            }
        }

        /// <summary>
        /// Recurses through folders and names each entry by the item path as passed, not relative
        /// to a common root. An empty folder still gets an entry of its own, so it appears in the
        /// archive.
        /// </summary>
        static void addFileOrFolder
        (
          this ZipOutputStream   a_zipOutputStream,
          string                 a_strItemName
        )
        {
            if (Directory.Exists(a_strItemName))
            {
                List<string> strFolderItemNames = new List<string>();
                // Files of a folder are added before its subfolders.
                strFolderItemNames.AddRange(Directory.GetFiles    (a_strItemName));
                strFolderItemNames.AddRange(Directory.GetDirectories(a_strItemName));
                if (strFolderItemNames.Count == 0)
                {
                    // Folder is empty
                    a_zipOutputStream.PutNextEntry(new ZipEntry(a_strItemName) { DateTime = DateTime.Now });
                }
                else
                {
                    foreach (string strFolderItemName in strFolderItemNames)
                    {
                        a_zipOutputStream.addFileOrFolder(strFolderItemName);
                    }
                }
            }
            else
            {
                using (FileStream streamOfItem = File.OpenRead(a_strItemName))
                {
                    ZipEntry entry     = new ZipEntry(a_strItemName);
                    // The entry keeps the file's last write time. Size is set before PutNextEntry
                    // so the entry header carries it.
                    entry.DateTime     = File.GetLastWriteTime(a_strItemName);
                    entry.Size         = new FileInfo(a_strItemName).Length;
                    a_zipOutputStream.PutNextEntry(entry);

                    // False keeps the zip stream where it is, since entries must follow one
                    // another without rewinding.
                    streamOfItem.copyTo(a_zipOutputStream, false);
                }
            }
        }

        /// <summary>
        /// Copies the content of the source stream to the target stream.
        /// Copying starts at the first byte of the source stream and ends when the last byte has been read from
        /// the source stream. The target stream will be positioned at its first byte. The stream position of the
        /// source stream will be its last byte (i.e. its length).
        /// </summary>
        /// <param name="a_sourceStream">
        /// The source stream.
        /// </param>
        /// <param name="a_targetStream">
        /// The target stream.
        /// </param>
        /// <returns>
        /// The stream position is moved to the target stream.
        /// </returns>
        [DebuggerStepThrough]
        public static void copyTo
        (
          this Stream a_sourceStream,
          Stream      a_targetStream
        )
        {
            a_sourceStream.copyTo(a_targetStream, true);
        }

        /// <summary>
        /// Copies the content of the source stream to the target stream.
        /// Copying starts at the first byte of the source stream and ends when the last byte has been read from
        /// the source stream. The target stream will be positioned at its first byte. The stream position of the
        /// source stream will be its last byte (i.e. its length).
        /// </summary>
        /// <param name="a_sourceStream">
        /// The source stream.
        /// </param>
        /// <param name="a_targetStream">
        /// The target stream.
        /// </param>
        /// <param name="a_bSeekTargetStreamToBegin">
        /// A flag indicating whether the target stream shall be positioned at its first byte or lefts the
        /// stream position as it is.
        /// </param>
        public static void copyTo
        (
          this Stream a_sourceStream,
          Stream      a_targetStream,
          bool        a_bSeekTargetStreamToBegin
        )
        {
            // Only reference identity is checked; two stream objects over the same data are not
            // detected.
            if (a_sourceStream == a_targetStream)
            {
                throw new ArgumentException("The source and target stream are identical!");
            }
            // Reads from the source's current position until Read returns 0. The source is not
            // rewound here.
            byte  [] nDataBuffer   = new byte[2048];
            int nDataByteCount = 0;
            do
            {
                nDataByteCount = a_sourceStream.Read(nDataBuffer, 0, nDataBuffer.Length);
                if (nDataByteCount > 0)
                {
                    a_targetStream.Write(nDataBuffer, 0, nDataByteCount);
                }
            }
            while (nDataByteCount > 0);

            // The target must support Seek when the flag is true.
            if (a_bSeekTargetStreamToBegin)
            {
                a_targetStream.Seek(0, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Decrypts the encrypted stream and copies the content to another stream.
        /// Copying starts at the first byte of the encrypted stream and ends when the last byte has been read from
        /// the encrypted stream. The target stream will be positioned at its first byte. The stream position of the
        /// encrypted stream will be its last byte (i.e. its length).
        /// </summary>
        /// <param name="a_encryptedStream">
        /// The input stream.
        /// </param>
        /// <param name="a_decryptedStream">
        /// The decrypted stream.
        /// </param>
        /// <returns>
        /// The stream position is moved to the target stream.
        /// </returns>
        [DebuggerStepThrough]
        public static void decryptTo
        (
          this Stream a_encryptedStream,
          Stream      a_decryptedStream
        )
        {
            a_encryptedStream.decryptTo(a_decryptedStream, true);
        }

        /// <summary>
        /// Decrypts the encrypted stream and copies the content to another stream.
        /// Copying starts at the first byte of the encrypted stream and ends when the last byte has been read from
        /// the encrypted stream. The target stream will be positioned at its first byte. The stream position of the
        /// encrypted stream will be its last byte (i.e. its length).
        /// </summary>
        /// <param name="a_encryptedStream">
        /// The encrypted input stream.
        /// </param>
        /// <param name="a_decryptedStream">
        /// The decrypted stream.
        /// </param>
        /// <param name="a_bSeekTargetStreamToBegin">
        /// A flag indicating whether the target stream shall be positioned at its first byte or lefts the
        /// stream position as it is.
        /// </param>
        public static void decryptTo
        (
          this Stream a_encryptedStream,
          Stream      a_decryptedStream,
          bool        a_bSeekTargetStreamToBegin
        )
        {
            // Disposing the CryptoStream also closes the encrypted source stream, so the caller
            // cannot use it afterwards.
            using (CryptoStream decryptionStream = new CryptoStream(a_encryptedStream, new TripleDESCryptoServiceProvider().CreateDecryptor(ENCRYPTION_KEY, ENCRYPTION_INIT_VECTOR), CryptoStreamMode.Read))
            {
                decryptionStream.copyTo(a_decryptedStream, a_bSeekTargetStreamToBegin);
            }
        }

        /// <summary>
        /// Encrypts the decrypted stream and copies the content to another stream.
        /// Copying starts at the first byte of the decrypted stream and ends when the last byte has been read from
        /// the decrypted stream. The target stream will be positioned at its first byte. The stream position of the
        /// decrypted stream will be its last byte (i.e. its length).
        /// </summary>
        /// <param name="a_decryptedStream">
        /// The decrypted input stream.
        /// </param>
        /// <param name="a_encryptedStream">
        /// The encrypted stream.
        /// </param>
        /// <returns>
        /// The stream position is moved to the target stream.
        /// </returns>
        [DebuggerStepThrough]
        public static void encryptTo
        (
          this Stream a_decryptedStream,
          Stream      a_encryptedStream
        )
        {
            a_decryptedStream.encryptTo(a_encryptedStream, true);
        }

        /// <summary>
        /// Encrypts the decrypted stream and copies the content to another stream.
        /// Copying starts at the first byte of the decrypted stream and ends when the last byte has been read from
        /// the decrypted stream. The target stream will be positioned at its first byte. The stream position of the
        /// decrypted stream will be its last byte (i.e. its length).
        /// </summary>
        /// <param name="a_decryptedStream">
        /// The decrypted input stream.
        /// </param>
        /// <param name="a_encryptedStream">
        /// The encrypted stream.
        /// </param>
        /// <param name="a_bSeekTargetStreamToBegin">
        /// A flag indicating whether the target stream shall be positioned at its first byte or lefts the
        /// stream position as it is.
        /// </param>
        public static void encryptTo
        (
          this Stream a_decryptedStream,
          Stream      a_encryptedStream,
          bool        a_bSeekTargetStreamToBegin
        )
        {
            // leaveOpen true keeps the target open after the CryptoStream is disposed, so it can
            // be rewound and used by the caller.
            using (CryptoStream encryptionStream = new CryptoStream(a_encryptedStream, new TripleDESCryptoServiceProvider().CreateEncryptor(ENCRYPTION_KEY, ENCRYPTION_INIT_VECTOR), CryptoStreamMode.Write, true))
            {
                // The plain source is read from its current position, and the target is not
                // rewound mid-write.
                a_decryptedStream.copyTo(encryptionStream, false);
                // Writes the padded last block. Rewinding before this would leave the output
                // incomplete.
                encryptionStream.FlushFinalBlock();
                if (a_bSeekTargetStreamToBegin)
                {
                    a_encryptedStream.Seek(0, SeekOrigin.Begin);
                }
            }
        }

        /// <summary>
        /// Reads the stream from its current position to its end.
        /// </summary>
        /// <returns>
        /// The byte array containing the stream data.
        /// </returns>
        [DebuggerStepThrough]
        public static byte[] readBytes
        (
          this Stream a_stream
        )
        {
            // Needs a seekable stream with a known Length. It reads what remains, e.g. Length 5000
            // at Position 1000 reads 4000 bytes.
            return a_stream.readBytes(a_stream.Length - a_stream.Position);
        }

        /// <summary>
        /// Reads bytes from the stream.
        /// </summary>
        /// <param name="a_nBytesCount">
        /// The number of bytes that shall be read.
        /// </param>
        /// <returns>
        /// The byte array containing the stream data.
        /// </returns>
        public static byte[] readBytes
        (
          this Stream a_stream,
          long        a_nBytesCount
        )
        {
            List<byte> bytes = new List<byte>();
            byte[] dataChunk = new byte[2048];
            int nNumberOfBytesRead = 0;
            long nBytesLeft = a_nBytesCount;
            do
            {
                // Each request is at most 2048 bytes and never more than remain, e.g. 5000 reads
                // as 2048, 2048 and 904. Once nothing is left, the request size is 0, Read returns
                // 0 and the loop ends. It also ends early at stream end, returning fewer bytes.
                nNumberOfBytesRead = a_stream.Read(dataChunk, 0, (int)Math.Min(dataChunk.Length, nBytesLeft));
                if (nNumberOfBytesRead > 0)
                {
                    bytes.AddRange(new ArraySegment<byte>(dataChunk, 0, nNumberOfBytesRead));
                    nBytesLeft -= nNumberOfBytesRead;
                }
            }
            while (nNumberOfBytesRead > 0);

            return bytes.ToArray();
        }

        /// <summary>
        /// Zips the files into the stream.
        /// </summary>
        /// <param name="a_strFileNames">
        /// The names of the files that shall be zipped.
        /// </param>
        [DebuggerStepThrough]
        public static void zipFiles
        (
          this Stream a_stream,
          string[]    a_strFileNames
        )
        {
            a_stream.zipFiles(a_strFileNames, true);
        }

        /// <summary>
        /// Zips the files into the stream.
        /// </summary>
        /// <param name="a_strFileNames">
        /// The names of the files that shall be zipped.
        /// </param>
        /// <param name="a_bSeekTargetStreamToBegin">
        /// A flag indicating whether the stream that the zip file is written to shall be positioned at its first
        /// byte or lefts the stream position as it is.
        /// </param>
        public static void zipFiles
        (
          this Stream a_stream,
          string[]    a_strFileNames,
          bool        a_bSeekTargetStreamToBegin
        )
        {
            using (ZipOutputStream zipOutputStream = new ZipOutputStream(a_stream))
            {
                // Keeps a_stream open when the zip stream is disposed, so the caller can still
                // read it.
                zipOutputStream.IsStreamOwner = false;
                // 9 is the highest compression level.
                zipOutputStream.SetLevel(9);
                foreach (string strFileName in a_strFileNames)
                {
                    zipOutputStream.addFileOrFolder(strFileName);
                }

                // Finish writes the archive's central directory. The rewind must come after it, so
                // the target holds the complete archive.
                zipOutputStream.Finish();
                if (a_bSeekTargetStreamToBegin)
                {
                    a_stream.Seek(0, SeekOrigin.Begin);
                }
            }
        }
    }
}
