// Stand-in for Windows.Storage.Streams.IBuffer (WinRT) and the buffer helpers of System.Runtime.WindowsRuntime.
using System;
using Windows.Storage.Streams;

namespace Windows.Storage.Streams
{
	public interface IBuffer
	{
		uint Length { get; }
	}

	internal class CByteBuffer : IBuffer
	{
		internal readonly byte[] m_data;

		internal CByteBuffer(byte[] a_data)
		{
			m_data = a_data;
		}

		public uint Length
		{
			get { return (uint)m_data.Length; }
		}
	}
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
	public static class WindowsRuntimeBufferExtensions
	{
		public static IBuffer AsBuffer(this byte[] source)
		{
			return new CByteBuffer(source);
		}

		public static byte[] ToArray(this IBuffer source)
		{
			return (byte[])((CByteBuffer)source).m_data.Clone();
		}
	}
}
