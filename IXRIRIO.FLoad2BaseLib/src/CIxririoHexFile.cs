/*
 * Reads and writes a binary firmware image that starts with a key=value metadata header and ends
 * with a CRC-16. On load, the header string is split into lines and pairs and fed to the metadata
 * builder. If a HEX_BLOCKS_COUNT entry is present, that many address/length/data blocks are read
 * and the whole stream is re-read for the CRC check; otherwise the rest of the stream goes to the
 * base loader. On save, the header and the base binary data are built in memory first, then the
 * CRC is appended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using IXRIRIO.Common.Security;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// IXRIRIO hex file with meta data
  /// </summary>
  public class CIxririoHexFile : CBinaryHexFile
  {
    #region constants

    public const string FILE_EXTENSION = ".sam";
    internal const string META_DATA_CRLF = "\r\n";
    internal const string META_DATA_SEPARATOR_TOKEN = "=";

    #endregion constants

    #region public methods

    public override void loadHexFile (Stream a_stream)
    {
      // Disposing the BinaryReader also closes a_stream, so the base fallback further down must
      // run inside this using block.
      using (BinaryReader binReader = new BinaryReader (a_stream))
      {
        // read meta data from file
        string[] metaDataStringArray = binReader.ReadString ().Split (new string[] { META_DATA_CRLF }, StringSplitOptions.None);
        string[] metaDataItemArray;
        CIxririoHexFileMetaDataBuilder metaDataBuilder = new CIxririoHexFileMetaDataBuilder ();

        foreach (string metaDataItemString in metaDataStringArray)
        {
          // Skips empty pieces, such as the one after the final CRLF that saveHexFile writes
          // behind every item.
          if (!string.IsNullOrEmpty (metaDataItemString))
          {
            metaDataItemArray = metaDataItemString.Split (new string[] { META_DATA_SEPARATOR_TOKEN }, StringSplitOptions.None);

            // A value that itself contains "=" splits into more than two parts and is rejected,
            // e.g. "FW_TXT=a=b" gives three parts.
            if (metaDataItemArray.Length != 2)
            {
              throw new InvalidOperationException (CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString ("InvalidSamFileHeaderData"));
            }

            metaDataBuilder.addItem (metaDataItemArray[0], metaDataItemArray[1]);
          }
        }

        // Null when the header had no items; otherwise the builder has already checked the
        // mandatory keys.
        metaDataDic = metaDataBuilder.toDictionary ();

        // read hex data from file
        if (metaDataDic != null && metaDataDic.ContainsKey (CHexBlocksCountMetaDataItem.ITEM_KEY))
        {
          int nHexBlocksCount = ((CHexBlocksCountMetaDataItem)metaDataDic[CHexBlocksCountMetaDataItem.ITEM_KEY]).value;
          CHexDataBlockBuilder hexBlockBuilder = new CHexDataBlockBuilder ();

          for (int i = 0; i < nHexBlocksCount; i++)
          {
            // Each block record is a 4-byte start address and a 4-byte length, both little-endian
            // as BinaryReader reads them, followed by that many data bytes.
            uint nStartAddress = binReader.ReadUInt32 ();
            int nDataLength = binReader.ReadInt32 ();

            // Near the end of the stream ReadBytes returns fewer bytes than asked instead of
            // throwing; a negative length throws.
            hexBlockBuilder.add (nStartAddress, binReader.ReadBytes (nDataLength));
          }

          hexBlockBuilder.flush ();

          setHexDataBlocks (hexBlockBuilder.toArray ());

          // Check Checksum
          a_stream.Seek (0, SeekOrigin.Begin);

          List<byte> allDataBytes = new List<byte> ();
          byte[] tempDataBytes;

          // Reads 1000-byte chunks until a short one arrives, e.g. 2500 bytes give 1000, 1000 and
          // 500. A length that is an exact multiple of 1000 ends with one empty read.
          do
          {
            tempDataBytes = binReader.ReadBytes (1000);
            allDataBytes.AddRange (tempDataBytes);
          } while (tempDataBytes.Length == 1000);

          // The CRC runs over the header, the blocks and the two trailing checksum bytes, and the
          // result must come out as zero.
          if (CCrc16.calculateCrc (allDataBytes.ToArray ()) != 0)
          {
            throw new InvalidDataException (CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString ("InvalidChecksum"));
          }

          return;
        }

        // The reader has already consumed the header string, so the base loader starts at the
        // first byte after it.
        base.loadHexFile (a_stream);
      }
    }

    /// <summary>
    /// Writes nothing when hexDataBlocks is null.
    /// </summary>
    public override void saveHexFile (Stream a_stream)
    {
      if (hexDataBlocks != null)
      {
        // Buffering in memory lets the CRC cover the whole body before anything reaches a_stream.
        MemoryStream memStream = new MemoryStream ();

        using (BinaryWriter binWriter = new BinaryWriter (memStream))
        {
          try
          {
            string allMetaDataItems = string.Empty;

            foreach (KeyValuePair<string, IBaseMetaDataItem> metaDataItem in metaDataDic)
            {
              // Multi-valued items such as APP_DESC return several CRLF-joined lines, so one
              // dictionary entry can become several header lines.
              allMetaDataItems = allMetaDataItems + metaDataItem.Value.ToString () + META_DATA_CRLF;
            }

            // add meta data
            binWriter.Write (allMetaDataItems);

            // Flushes the header into memStream so the base writer appends its data behind it.
            binWriter.Flush ();
          }
          catch (Exception exc)
          {
            throw new InvalidOperationException ("Could not build meta data!", exc);
          }

          // add hexdata
          base.saveHexFile (memStream);
        }

        // MemoryStream.ToArray still works after the writer has closed the stream.
        byte[] dataArray = memStream.ToArray ();

        ushort nChecksum = CCrc16.calculateCrc (dataArray);
        byte[] dataWithChecksumArray = new byte[dataArray.Length + sizeof (ushort)];

        Array.Copy (dataArray, 0, dataWithChecksumArray, 0, dataArray.Length);
        // The checksum is stored in BitConverter byte order; e.g. a 100-byte body is written as
        // 102 bytes.
        Array.Copy (BitConverter.GetBytes (nChecksum), 0, dataWithChecksumArray, dataArray.Length, sizeof (ushort));

        // write data to file.
        a_stream.Write (dataWithChecksumArray, 0, dataWithChecksumArray.Length);
      }
    }

    #endregion public methods
  }
}
