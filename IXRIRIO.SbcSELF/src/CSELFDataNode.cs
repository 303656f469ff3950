/*
 * Turns one named value into a byte record and back: encode writes a type tag, a one-byte name
 * length, the UTF-8 name and a payload taken from the base class, and decode reads a record in the
 * same layout to restore the name and the value. The typed constructors take exactly the eight
 * kinds of value that encode can tag, while the parameterless one creates an empty node that
 * decode then fills.
 */
using System;
using System.Text;
using System.Collections;
using IXRIRIO.allSbcModules;

namespace IXRIRIO.SbcSELF
{
	public class CSELFDataNode : CDataNode
	{
		/// <summary>
		/// Tag values 0 to 7 travel as the record's first byte, so encode and decode must use the
		/// same order.
		/// </summary>
		enum TType { Byte, Int16, Int32, String, ByteArray, Int16Array, Int32Array, StringArray};
		public CSELFDataNode()
		{
		}
		public CSELFDataNode(string a_strName, byte a_object)
		{
			m_strName	= a_strName;
			m_object	= a_object;
		}
		public CSELFDataNode(string a_strName, short a_object)
		{
			m_strName	= a_strName;
			m_object	= a_object;
		}
		public CSELFDataNode(string a_strName, int a_object)
		{
			m_strName	= a_strName;
			m_object	= a_object;
		}
		public CSELFDataNode(string a_strName, string a_object)
		{
			m_strName	= a_strName;
			m_object	= a_object;
		}
		public CSELFDataNode(string a_strName, byte[] a_object)
		{
			m_strName	= a_strName;
			m_object	= a_object;
		}
		public CSELFDataNode(string a_strName, short[] a_object)
		{
			m_strName	= a_strName;
			m_object	= a_object;
		}
		public CSELFDataNode(string a_strName, int[] a_object)
		{
			m_strName	= a_strName;
			m_object	= a_object;
		}
		public CSELFDataNode(string a_strName, string[] a_object)
		{
			m_strName	= a_strName;
			m_object	= a_object;
		}
		public override object encode()
		{
			CByteArray	l_Result	= new CByteArray();
			byte[]		l_Name		= Encoding.UTF8.GetBytes(m_strName);
			byte[]		l_Object	= null;
			// Type
			TType		l_Type		= TType.Byte;
			// Dispatches on the runtime type name, where arrays report names such as "Byte[]"; any
			// other type, for example a long, throws.
			switch (m_object.GetType().Name)
			{
			case "Byte":
				l_Type = TType.Byte;
				break;
			case "Int16":
				l_Type = TType.Int16;
				break;
			case "Int32":
				l_Type = TType.Int32;
				break;
			case "String":
				l_Type = TType.String;
				break;
			case "Byte[]":
				l_Type = TType.ByteArray;
				break;
			case "Int16[]":
				l_Type = TType.Int16Array;
				break;
			case "Int32[]":
				l_Type = TType.Int32Array;
				break;
			case "String[]":
				l_Type = TType.StringArray;
				break;
			default:
				throw new Exception("Unbekannter Datentyp!");
			}
			// The tag byte comes first, then the name length as one byte, then the UTF-8 name
			// bytes, which decode reads back at offsets 0, 1 and 2.
			l_Result.add((byte)l_Type);
			// Name
			l_Result.add((byte)l_Name.Length);
			l_Result.add(l_Name);
			// Data
			l_Object = base.getBytes();
			// No payload length is stored, so decode treats everything after the name as the
			// payload.
			l_Result.add(l_Object);
			return l_Result.getData();
		}
		public override void decode(object a_Object, Type a_Type)
		{
			byte[]	l_Object	= (byte[])a_Object;
			// Record layout: byte 0 is the tag, byte 1 is the name length n, bytes 2 to n+1 hold
			// the name, and the payload runs from offset 2+n to the end.
			TType	l_Type		= (TType)l_Object[0];
			int		l_Length	= (int)l_Object[1];
			byte[]	l_Name		= new byte[l_Length];
			Array.Copy(l_Object, 2, l_Name, 0, l_Length);
			m_strName			= Encoding.UTF8.GetString(l_Name, 0, l_Name.Length);
			int		l_i			= 2 + l_Length;

			switch(l_Type)
			{
			case TType.Byte:
				m_object = l_Object[l_i];
				break;
			case TType.Int16:
				{
					// Values are little-endian: bytes 0x34 0x12 give 0x1234, and for 0xFF 0xFF the
					// sum 65535 wraps to -1 when cast to short.
					short l_Int16	= l_Object[l_i];
					l_Int16 = (short)((l_Object[l_i+1] << 8) + l_Int16);
					m_object = l_Int16;
					break;
				}
			case TType.Int32:
				{
					int l_Int32 = l_Object[l_i];
					l_Int32 = (l_Object[l_i+1] << 8) + l_Int32;
					l_Int32 = (l_Object[l_i+2] << 16) + l_Int32;
					l_Int32 = (l_Object[l_i+3] << 24) + l_Int32;
					m_object = l_Int32;
					break;
				}
			case TType.String:
				m_object = Encoding.UTF8.GetString(l_Object, l_i, l_Object.Length - l_i);
				break;
			case TType.ByteArray:
				{
					byte[] l_byteArray = new byte[l_Object.Length - l_i];
					Array.Copy(l_Object, l_i, l_byteArray, 0, l_byteArray.Length);
					m_object = l_byteArray;
					break;
				}
			case TType.Int16Array:
				{
					// The element count is the payload length divided by the element size, so 5
					// payload bytes give two shorts and the last byte is not read.
					short[] l_Int16Array = new short[(l_Object.Length - l_i) / 2];
					for(int i=0; i<l_Int16Array.Length; i++)
					{
						l_Int16Array[i] = l_Object[l_i]; l_i++;
						l_Int16Array[i] += (short)(l_Object[l_i] << 8); l_i++;
					}
					m_object = l_Int16Array;
					break;
				}
			case TType.Int32Array:
				{
					int[] l_Int32Array = new int[(l_Object.Length - l_i) / 4];
					for(int i=0; i<l_Int32Array.Length; i++)
					{
						l_Int32Array[i] = l_Object[l_i]; l_i++;
						l_Int32Array[i] += l_Object[l_i] << 8; l_i++;
						l_Int32Array[i] += l_Object[l_i] << 16; l_i++;
						l_Int32Array[i] += l_Object[l_i] << 24; l_i++;
					}
					m_object = l_Int32Array;
					break;
				}
			case TType.StringArray:
				{
					ArrayList l_StringList = new ArrayList();
					// Each string carries a 4-byte little-endian length prefix, and the check
					// rejects a negative or overlong length before the UTF-8 slice is read; an
					// empty payload yields an empty array.
					while(l_i < l_Object.Length)
					{
						int l_Len = l_Object[l_i]; l_i++;
						l_Len += l_Object[l_i] << 8; l_i++;
						l_Len += l_Object[l_i] << 16; l_i++;
						l_Len += l_Object[l_i] << 24; l_i++;
						if (l_Len < 0 || l_Len > l_Object.Length - l_i)
							throw new Exception("Ungültige Datenlänge!");
						l_StringList.Add(Encoding.UTF8.GetString(l_Object, l_i, l_Len));
						l_i += l_Len;
					}
					m_object = (string[])l_StringList.ToArray(typeof(string));
					break;
				}
			default:
				throw new Exception("Unbekannter Datentyp!");
			}
		}
	}
}
