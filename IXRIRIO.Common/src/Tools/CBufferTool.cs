/*
 * Pumps data from a Stream.Read-shaped delegate into an action, chunk by chunk, until the delegate
 * returns zero or less.
 */
using System;

namespace IXRIRIO.Common.Tools
{
	public static class CBufferTool
	{
		public delegate Int32 BufferActionDelegate
		(
			Byte[] a_nDataBytes,
			Int32  a_nOffset,
			Int32  a_nCount
		);

		public static void performBufferedAction
		(
			BufferActionDelegate a_bufferCapableFunction,
			Int32                a_nBufferSize,
			Action<Byte[]>       a_bufferedAction
		)
		{
			Byte[] nDataBytes = new Byte[a_nBufferSize];
			Byte[] nBufferedDataBytes;
			Int32 nOffset = 0;
			Int32 nWriteBufferSize;

			do
			{
				// Each call reuses one buffer at offset 0, so a full chunk is passed as that
				// shared array, while a short one is copied to an exact-size array.
				nWriteBufferSize = a_bufferCapableFunction(nDataBytes, nOffset, a_nBufferSize);
				if (nWriteBufferSize == a_nBufferSize)
				{
					a_bufferedAction(nDataBytes);
				}
				else if (nWriteBufferSize > 0)
				{
					nBufferedDataBytes = new Byte[nWriteBufferSize];

					Array.Copy(nDataBytes, 0, nBufferedDataBytes, 0, nWriteBufferSize);

					a_bufferedAction(nBufferedDataBytes);
				}
			}
			while (nWriteBufferSize > 0);
		}
	}
}
