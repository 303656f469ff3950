/*
 * Reads and writes Motorola S-record text. Loading parses each line into a row and passes the
 * address and data of every S1, S2 or S3 record to a block builder. Header, count and end records
 * are skipped, and any other record type aborts the load. Saving uses a single address width for
 * the whole file, taken from the last byte of the block with the highest start address. Each block
 * is split into rows of at most 32 bytes, and an end record follows the last row.
 */
using System;
using System.IO;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// Motorola S19 hex file.
  /// </summary>
  public class CMotorolaHexFile : CBaseHexFile
  {
    #region constants

    public const string FILE_EXTENSION = ".mot";
    /// <summary>
    /// Maximum number of data bytes in one emitted row.
    /// </summary>
    private const int DATALENGTH_PER_ROW = 32;

    #endregion constants

    #region public methods

    public override void loadHexFile (Stream a_stream)
    {
      using (StreamReader streamReader = new StreamReader (a_stream))
      {
        CHexDataBlockBuilder hexDataBlockBuilder = new CHexDataBlockBuilder ();

        string filteredLine = streamReader.ReadLine ();

        // Reads until the end of the stream; every line, even a blank one, goes to parseRow.
        while (filteredLine != null)
        {
          CMotorolaHexDataRow currentHexData = new CMotorolaHexDataRow ().parseRow (filteredLine);

          switch (currentHexData.recordType)
          {
            // S0 carries header text, not image data, so it adds nothing to the blocks.
            case MotorolaRecordType.S0_INFO:
              // no data; go on
              break;
            // Record counts are not compared with the number of rows read.
            case MotorolaRecordType.S5_COUNT:
              break;
            // All three end-record widths are accepted, whatever width the data rows used.
            case MotorolaRecordType.S7_END_4BYTE_ADDR:
              break;
            case MotorolaRecordType.S8_END_3BYTE_ADDR:
              break;
            case MotorolaRecordType.S9_END_2BYTE_ADDR:
              break;
            // Rows of every address width feed the same builder, so a file may mix widths.
            case MotorolaRecordType.S1_DATA_2BYTE_ADDR:
            case MotorolaRecordType.S2_DATA_3BYTE_ADDR:
            case MotorolaRecordType.S3_DATA_4BYTE_ADDR:
              hexDataBlockBuilder.add (currentHexData.address, currentHexData.data);
              break;
            default:
              // Any record type not listed above stops the load.
              throw new FormatException ("Invalid Motorola file format!");
          }

          filteredLine = streamReader.ReadLine ();
        }

        hexDataBlockBuilder.flush ();

        setHexDataBlocks (hexDataBlockBuilder.toArray ());
      }
    }

    public override void saveHexFile (Stream a_stream)
    {
      if (hexDataBlocks != null)
      {
        // Disposing the writer also closes a_stream.
        using (StreamWriter streamWriter = new StreamWriter (a_stream))
        {
          MotorolaRecordType addressTypeOfList = getAddressTypeOfList ();
          System.Text.StringBuilder hexDataBuilder = new System.Text.StringBuilder ();

          try
          {
            foreach (CHexDataBlock hexDataBlock in hexDataBlocks)
            {
              hexDataBuilder.Append (buildHexData (hexDataBlock, addressTypeOfList));
            }

            // add end of file
            hexDataBuilder.AppendLine (new CMotorolaHexDataRow ().buildEndOfFileRecord ());
            // The whole text is built before the first write, so a failure while building writes
            // nothing.
            streamWriter.Write (hexDataBuilder.ToString ());
          }
          catch (Exception exc)
          {
            throw new InvalidOperationException ("Could not build hex data!", exc);
          }
        }
      }
    }

    #endregion public methods

    #region private methods

    private string buildHexData (CHexDataBlock a_hexDataBlock, MotorolaRecordType a_addrTypeOfList)
    {
      System.Text.StringBuilder hexDataBuilder = new System.Text.StringBuilder ();

      if (a_hexDataBlock != null && a_hexDataBlock.data != null)
      {
        CMotorolaHexDataRow motorolaDataBuilder = new CMotorolaHexDataRow ();

        for (int nDataIndex = 0; nDataIndex < a_hexDataBlock.data.Length;)
        {
          // Row address equals the block start plus the offset; e.g. start 0x1000 and offset 64
          // give 0x1040.
          uint nCurrentAddress = (uint)(a_hexDataBlock.startAddress + nDataIndex);
          int nDataLength = calculateDataLength (nDataIndex, a_hexDataBlock.data.Length);
          byte[] dataArray = new byte[nDataLength];

          Array.Copy (a_hexDataBlock.data, nDataIndex, dataArray, 0, nDataLength);

          hexDataBuilder.AppendLine (motorolaDataBuilder.buildHexRecord (nCurrentAddress, a_addrTypeOfList, dataArray));

          // Advances by the length just written, so the last row may be shorter than 32 bytes.
          nDataIndex = nDataIndex + nDataLength;
        }
      }

      return hexDataBuilder.ToString ();
    }

    /// <summary>
    /// Returns 32 while at least 32 bytes remain, otherwise the rest; for 70 bytes the rows are 32,
    /// 32 and 6.
    /// </summary>
    private int calculateDataLength (int a_nListIndex, int a_nListLength)
    {
      if (a_nListIndex + DATALENGTH_PER_ROW < a_nListLength)
      {
        return DATALENGTH_PER_ROW;
      }

      return a_nListLength - a_nListIndex;
    }

    private MotorolaRecordType getAddressTypeOfList ()
    {
      uint nBiggestEndAddress = 0;
      int nLargestDataBlockIndex = 0;

      // Finds the block with the highest start address; with >= a later block wins a tie.
      for (int nBlockIndex = 0; nBlockIndex < hexDataBlocks.Count; nBlockIndex++)
      {
        if (hexDataBlocks[nBlockIndex].startAddress >= nBiggestEndAddress)
        {
          nBiggestEndAddress = hexDataBlocks[nBlockIndex].startAddress;
          nLargestDataBlockIndex = nBlockIndex;
        }
      }

      // Last byte address of that block; e.g. start 0x00FFF0 with 32 bytes gives 0x01000F.
      nBiggestEndAddress = nBiggestEndAddress + (uint)(hexDataBlocks[nLargestDataBlockIndex].data.Length - 1);

      // Any bit in the top byte needs 4-byte addresses (S3), a bit in the third byte needs 3-byte
      // addresses (S2), otherwise 2-byte addresses (S1); 0x01000F therefore selects S2.
      if ((nBiggestEndAddress & 0xFF000000) > 0)
      {
        return MotorolaRecordType.S3_DATA_4BYTE_ADDR;
      }
      else if ((nBiggestEndAddress & 0x00FF0000) > 0)
      {
        return MotorolaRecordType.S2_DATA_3BYTE_ADDR;
      }

      return MotorolaRecordType.S1_DATA_2BYTE_ADDR;
    }

    #endregion private methods
  }
}
