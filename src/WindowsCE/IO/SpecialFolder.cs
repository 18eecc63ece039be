/*
 * Asks the shell for a special folder's path; if the call returns zero it falls back to \Windows
 * for the Windows folder and to the root otherwise.
 */
using System;
using System.Text;
using Zentevo.WindowsCE.Runtime;

namespace Zentevo.WindowsCE.IO
{
	public sealed class SpecialFolder
	{
		SpecialFolder()
		{
		}

		public static string GetPath(SpecialFolderType folderType)
		{
			var buffer = new StringBuilder(255);

            int returnValue = NativeMethods.ShellGetSpecialFolderPath(IntPtr.Zero, buffer, (int)folderType, 0);

			if (!Convert.ToBoolean(returnValue))
			{
				return folderType == SpecialFolderType.Windows ? @"\Windows" : @"\";
			}

			return (buffer.ToString());
		}
	}
}
