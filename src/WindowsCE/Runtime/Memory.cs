using System.Text;
using System.Runtime.InteropServices;

namespace Zentevo.WindowsCE.Runtime
{
	public sealed class Memory
	{
		Memory()
		{
		}

		/// <summary>
		/// Converts a unicode string to a global handle.
		/// </summary>
		/// <param name="text">String to convert to a Unicode string handle.</param>
		/// <returns>The allocates handle.</returns>
		public static System.IntPtr StringToGlobalHandleUnicode(string text)
		{
			if (text == null)
			{
				return System.IntPtr.Zero;
			}

			// Two bytes per UTF-16 code unit plus a two-byte terminator. ZeroInit zeroes the whole
			// block, so the terminator is already in place; for example, "ab" takes 6 bytes.
			int stringSize = (text.Length + 1) * 2;

			System.IntPtr handle = NativeMethods.LocalAlloc(NativeMethods.LocalAllocFlags.ZeroInit, (uint)stringSize);
			byte[] stringBytes = System.Text.Encoding.Unicode.GetBytes(text);
			Marshal.Copy(stringBytes, 0, handle, stringBytes.Length);

			return (handle);
		}

		/// <summary>
		/// Only handles from StringToGlobalHandleUnicode are meant for this method, since both use
		/// the Local heap.
		/// </summary>
		public static void FreeGlobalHandle(System.IntPtr memoryHandle)
		{
			NativeMethods.LocalFree(memoryHandle);
		}
	}
}
