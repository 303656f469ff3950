using System.IO;
using System.Text;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// Binary hex file: per block a UInt32 start address, an Int32 length and the bytes, up to the
  /// end of the stream.
  /// </summary>
  public class CBinaryHexFile : CBaseHexFile
  {
    public const string FILE_EXTENSION = ".bin";

    public override void loadHexFile (Stream a_stream)
    {
      using (BinaryReader binReader = new BinaryReader (a_stream, Encoding.UTF8, true))
      {
        CHexDataBlockBuilder hexBlockBuilder = new CHexDataBlockBuilder ();

        while (a_stream.Position < a_stream.Length)
        {
          uint nStartAddress = binReader.ReadUInt32 ();
          int nDataLength = binReader.ReadInt32 ();
          byte[] data = binReader.ReadBytes (nDataLength);

          if (data.Length != nDataLength)
          {
            throw new EndOfStreamException ("Hex block is cut off!");
          }

          hexBlockBuilder.add (nStartAddress, data);
        }

        hexBlockBuilder.flush ();
        setHexDataBlocks (hexBlockBuilder.toArray ());
      }
    }

    public override void saveHexFile (Stream a_stream)
    {
      if (hexDataBlocks != null)
      {
        using (BinaryWriter binWriter = new BinaryWriter (a_stream, Encoding.UTF8, true))
        {
          foreach (CHexDataBlock hexDataBlock in hexDataBlocks)
          {
            binWriter.Write (hexDataBlock.startAddress);
            binWriter.Write (hexDataBlock.data.Length);
            binWriter.Write (hexDataBlock.data);
          }
        }
      }
    }
  }
}
