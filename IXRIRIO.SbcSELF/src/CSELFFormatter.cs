/*
 * Reads and writes one protocol frame: a list of acknowledgements, followed by either a control
 * message or a data message that carries encoded nodes. read parses the bytes into base.ack,
 * base.data and a text form in base.streamType, and write turns those three back into bytes. The
 * text forms that read builds are therefore the ones write must parse. A type byte from 250 to 255
 * marks a control message, and any other value is taken as a data stream number.
 */
using System;
using IXRIRIO.allSbcModules;

namespace IXRIRIO.SbcSELF
{
	public class CSELFFormatter : CFormatter
	{
		/// <summary>
		/// Frame-type bytes for control messages; a data frame's stream number must stay below 250,
		/// or read takes it for one of these.
		/// </summary>
		const byte CLOSE_ACK	= 250;
		const byte OPEN_ACK		= 251;
		const byte CLOSE		= 252;
		const byte PING			= 253;
		const byte PONG			= 254;
		const byte OPEN			= 255;

		public override void read(byte[] a_Frame)
		{
			int l_Index		= 0;
			// The first byte counts the acks, so at most 255 fit; each ack is a stream byte plus a
			// 16-bit little-endian unsent count.
			base.ack		= new CAck[a_Frame[l_Index]]; l_Index++;
			for (int l_i = 0; l_i < base.ack.Length; l_i++)
			{
				byte l_Stream		= a_Frame[l_Index];			l_Index++;
				int l_unsendCount	= a_Frame[l_Index];			l_Index++;
				l_unsendCount		+= a_Frame[l_Index] << 8;	l_Index++;
				base.ack[l_i]		= new CAck(l_Stream, l_unsendCount);
			}
			byte l_streamType	= a_Frame[l_Index]; l_Index++;
			// data is reset to an empty collection for every frame, so control frames leave it
			// empty.
			base.data			= new CDataNodeCollection();

			switch (l_streamType)
			{
			case OPEN:
				{
					byte l_newStream					= a_Frame[l_Index];			l_Index++;
					byte l_dualChannel					= a_Frame[l_Index];			l_Index++;
					int l_defaultOutputBufferSizeLimit	= a_Frame[l_Index];			l_Index++;
					l_defaultOutputBufferSizeLimit		+= a_Frame[l_Index] << 8;	l_Index++;
					l_defaultOutputBufferSizeLimit		+= a_Frame[l_Index] << 16;	l_Index++;
					l_defaultOutputBufferSizeLimit		+= a_Frame[l_Index] << 24;	l_Index++;
					int l_defaultInputBufferSizeLimit	= a_Frame[l_Index];			l_Index++;
					l_defaultInputBufferSizeLimit		+= a_Frame[l_Index] << 8;	l_Index++;
					l_defaultInputBufferSizeLimit		+= a_Frame[l_Index] << 16;	l_Index++;
					l_defaultInputBufferSizeLimit		+= a_Frame[l_Index] << 24;	l_Index++;
					// The Open text form is "Open;stream;True|False;outLimit;inLimit", so stream 3
					// with dual channel and limits 4096 and 1024 gives "Open;3;True;4096;1024",
					// which write splits on ';' again.
					base.streamType = "Open;"+l_newStream.ToString()+";";
					if (l_dualChannel > 0)
						base.streamType += "True";
					else
						base.streamType += "False";
					base.streamType += ";"+l_defaultOutputBufferSizeLimit.ToString()+";"+l_defaultInputBufferSizeLimit.ToString();
				}
				break;
			case OPEN_ACK:
				{
					byte l_newStream		= a_Frame[l_Index];			l_Index++;
					// No separator follows the prefix, so stream 3 gives "OpenAck3", and write
					// reads the number from index 7.
					base.streamType			= "OpenAck"+l_newStream.ToString();
				}
				break;
			case CLOSE_ACK:
				{
					byte l_streamFinished	= a_Frame[l_Index];			l_Index++;
					base.streamType			= "CloseAck"+l_streamFinished.ToString();
				}
				break;
			case CLOSE:
				{
					byte l_streamClosed		= a_Frame[l_Index];			l_Index++;
					base.streamType			= "Close"+l_streamClosed.ToString();
				}
				break;
			case PING:
				{
					base.streamType			= "Ping";
				}
				break;
			case PONG:
				{
					base.streamType			= "Pong";
				}
				break;
			default:
				{
			base.streamType		= l_streamType.ToString();

			while (l_Index < a_Frame.Length)
			{
				// Lese 4 byte Datenlänge
				int l_Length			= a_Frame[l_Index];			l_Index++;
				l_Length				+= a_Frame[l_Index] << 8;	l_Index++;
				l_Length				+= a_Frame[l_Index] << 16;	l_Index++;
				l_Length				+= a_Frame[l_Index] << 24;	l_Index++;
				// Each node is a 4-byte little-endian length followed by that many bytes; the
				// length is checked against the bytes left, so a bad value throws rather than
				// reading past the frame.
				if (l_Length < 0 || l_Length > a_Frame.Length - l_Index)
					throw new Exception("Ungültige Datenlänge!");
				// Fülle byte-array
				byte[] l_Data			= new byte[l_Length];
				Array.Copy(a_Frame, l_Index, l_Data, 0, l_Length);
				CSELFDataNode l_Node	= new CSELFDataNode();
				l_Node.decode(l_Data, null);
				base.data.Add(l_Node);
				l_Index += l_Length;
			}
				}
				break;
			}
		}
		public override byte[] write()
		{
			CByteArray l_Result = new CByteArray();
			l_Result.add((byte)base.ack.Length);
			for (int l_i = 0; l_i < base.ack.Length; l_i++)
			{
				CAck l_ack = base.ack[l_i];
				l_Result.add((byte)l_ack.stream);
				// Only the low 16 bits of unsendCount are written, matching the two bytes that
				// read expects.
				l_Result.add((byte)(l_ack.unsendCount & 0x000000ff));
				l_Result.add((byte)((l_ack.unsendCount & 0x0000ff00) >> 8));
			}
			// OpenAck is tested before plain Open because "OpenAck" also starts with "Open", and
			// the same order holds for CloseAck and Close below.
			if (base.streamType.StartsWith("Open"))
			{
				// Open-, OpenAck- oder Close-Frame
				if (base.streamType.StartsWith("OpenAck"))
				{
					l_Result.add(OPEN_ACK);
					l_Result.add(byte.Parse(base.streamType.Substring(7)));
				}
				else
				{
					l_Result.add(OPEN);
					string[] l_Data = base.streamType.Split(';');
					l_Result.add(byte.Parse(l_Data[1]));
					if (l_Data[2] == "True")
						l_Result.add(1);
					else
						l_Result.add(0);
					int l_BufferSize = int.Parse(l_Data[3]);
					l_Result.add((byte)(l_BufferSize & 0x000000ff));
					l_Result.add((byte)((l_BufferSize & 0x0000ff00) >> 8));
					l_Result.add((byte)((l_BufferSize & 0x00ff0000) >> 16));
					l_Result.add((byte)((l_BufferSize & 0xff000000) >> 24));
					l_BufferSize = int.Parse(l_Data[4]);
					l_Result.add((byte)(l_BufferSize & 0x000000ff));
					l_Result.add((byte)((l_BufferSize & 0x0000ff00) >> 8));
					l_Result.add((byte)((l_BufferSize & 0x00ff0000) >> 16));
					l_Result.add((byte)((l_BufferSize & 0xff000000) >> 24));
				}
			}
			else if (base.streamType.StartsWith("Close"))
			{
				// Close- oder CloseAck-Frame
				if (base.streamType.StartsWith("CloseAck"))
				{
					l_Result.add(CLOSE_ACK);
					l_Result.add(byte.Parse(base.streamType.Substring(8)));
				}
				else
				{
					l_Result.add(CLOSE);
					// Substring(5) skips "Close", so "Close7" writes stream 7.
					l_Result.add(byte.Parse(base.streamType.Substring(5)));
				}
			}
			else if (base.streamType.StartsWith("P"))
			{
				if (base.streamType == "Ping")
				{
					l_Result.add(PING);
				}
				else
				{
					l_Result.add(PONG);
				}

			}
			else
			{
				// Daten-frame
				byte l_streamType = byte.Parse(base.streamType);
				// The stream type text must be a plain number from 0 to 255, or the byte.Parse
				// above throws.
				l_Result.add(l_streamType);
				foreach (CDataNode l_Node in base.data)
				{
					// The cast requires every node in data to be a CSELFDataNode, which createNode
					// and read both supply.
					byte[] l_byteArray = (byte[])((CSELFDataNode)l_Node).encode();
					l_Result.add((byte)(l_byteArray.Length & 0x000000ff));
					l_Result.add((byte)((l_byteArray.Length & 0x0000ff00) >> 8));
					l_Result.add((byte)((l_byteArray.Length & 0x00ff0000) >> 16));
					l_Result.add((byte)((l_byteArray.Length & 0xff000000) >> 24));
					l_Result.add(l_byteArray);
				}
			}
			return l_Result.getData();

		}
		public override CDataNode createNode()
		{
			return new CSELFDataNode();
		}
	}
}
