using System;
using System.Globalization;
using System.Text;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// One S-record line: "S", type digit, byte count, address, data and checksum, all hex. The count
  /// covers address, data and checksum; the checksum is the ones' complement of the low byte of the
  /// sum of count, address and data bytes.
  /// </summary>
  public class CMotorolaHexDataRow
  {
    public MotorolaRecordType recordType { get; private set; }

    public uint address { get; private set; }

    public byte[] data { get; private set; }

    /// <summary>
    /// Throws a FormatException for a line that is no S-record or whose count or checksum is wrong.
    /// </summary>
    public CMotorolaHexDataRow parseRow (string a_strRow)
    {
      string strRow = a_strRow.Trim ();

      if (strRow.Length < 10 || strRow[0] != 'S' || !char.IsDigit (strRow[1]) || strRow.Length % 2 != 0)
      {
        throw new FormatException ("Invalid Motorola record: \"" + a_strRow + "\"");
      }

      recordType = (MotorolaRecordType)(strRow[1] - '0');

      byte[] rowBytes = new byte[(strRow.Length - 2) / 2];

      for (int i = 0; i < rowBytes.Length; i++)
      {
        if (!byte.TryParse (strRow.Substring (2 + 2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rowBytes[i]))
        {
          throw new FormatException ("Invalid Motorola record: \"" + a_strRow + "\"");
        }
      }

      if (rowBytes[0] != rowBytes.Length - 1)
      {
        throw new FormatException ("Invalid Motorola record length: \"" + a_strRow + "\"");
      }

      if (calculateChecksum (rowBytes, rowBytes.Length - 1) != rowBytes[rowBytes.Length - 1])
      {
        throw new FormatException ("Invalid Motorola record checksum: \"" + a_strRow + "\"");
      }

      int nAddressLength = getAddressLength (recordType);

      address = 0;

      for (int i = 0; i < nAddressLength; i++)
      {
        address = (address << 8) | rowBytes[1 + i];
      }

      data = new byte[Math.Max (0, rowBytes.Length - 2 - nAddressLength)];
      Array.Copy (rowBytes, 1 + nAddressLength, data, 0, data.Length);

      return this;
    }

    public string buildHexRecord (uint a_nAddress, MotorolaRecordType a_recordType, byte[] a_data)
    {
      int nAddressLength = getAddressLength (a_recordType);
      byte[] rowBytes = new byte[1 + nAddressLength + a_data.Length + 1];

      rowBytes[0] = (byte)(rowBytes.Length - 1);

      for (int i = 0; i < nAddressLength; i++)
      {
        rowBytes[nAddressLength - i] = (byte)(a_nAddress >> (8 * i));
      }

      Array.Copy (a_data, 0, rowBytes, 1 + nAddressLength, a_data.Length);
      rowBytes[rowBytes.Length - 1] = calculateChecksum (rowBytes, rowBytes.Length - 1);

      StringBuilder rowBuilder = new StringBuilder ("S" + (int)a_recordType);

      foreach (byte rowByte in rowBytes)
      {
        rowBuilder.Append (rowByte.ToString ("X2"));
      }

      return rowBuilder.ToString ();
    }

    public string buildEndOfFileRecord ()
    {
      return buildHexRecord (0, MotorolaRecordType.S9_END_2BYTE_ADDR, new byte[0]);
    }

    private static int getAddressLength (MotorolaRecordType a_recordType)
    {
      switch (a_recordType)
      {
        case MotorolaRecordType.S2_DATA_3BYTE_ADDR:
        case MotorolaRecordType.S8_END_3BYTE_ADDR:
          return 3;
        case MotorolaRecordType.S3_DATA_4BYTE_ADDR:
        case MotorolaRecordType.S7_END_4BYTE_ADDR:
          return 4;
        default:
          return 2;
      }
    }

    private static byte calculateChecksum (byte[] a_rowBytes, int a_nCount)
    {
      int nSum = 0;

      for (int i = 0; i < a_nCount; i++)
      {
        nSum += a_rowBytes[i];
      }

      return (byte)~nSum;
    }
  }
}
