/*
 * Checks the small device helpers: the text clipboard, special folders, unmanaged Unicode strings
 * and HResult. Each test runs against the simulated device that DeviceTest sets up. Folder paths
 * therefore lie below the test's root, unless that root cannot be used.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;
using Zentevo.WindowsCE;
using Zentevo.WindowsCE.IO;
using Zentevo.WindowsCE.Runtime;
using Zentevo.WindowsCE.Win32;

namespace Zentevo.Tests
{
	public class LibraryTests : DeviceTest
	{
		[Fact]
		public void TextClipboardPutsGetsAndClears()
		{
			TextClipboard.Put("Grüße\r\nzwei");

			Assert.True(TextClipboard.IsText());
			Assert.Equal("Grüße\r\nzwei", TextClipboard.Get());
			// the clipboard owns what it was given and what it hands out: a read leaves it whole
			Assert.Equal("Grüße\r\nzwei", TextClipboard.Get());

			// After Clear, Get is expected to return an empty string, not null.
			TextClipboard.Clear();
			Assert.False(TextClipboard.IsText());
			Assert.Equal(string.Empty, TextClipboard.Get());
		}

		[Fact]
		public void SpecialFolderGetsThePathOrFallsBack()
		{
			Assert.Equal(Path.Combine(Root, "My Documents"), SpecialFolder.GetPath(SpecialFolderType.Personal));
			Assert.Equal(Path.Combine(Root, "Windows"), SpecialFolder.GetPath(SpecialFolderType.Windows));
			Assert.Equal(@"\", SpecialFolder.GetPath((SpecialFolderType)0x99));

			// a device whose storage cannot be had
			string file = Path.Combine(Root, "file");
			File.WriteAllText(file, string.Empty);
			// Pointing the root at a plain file makes the storage unusable. The expected paths are
			// then bare device defaults: \Windows, and \ for Personal.
			Environment.SetEnvironmentVariable("COREDLL_ROOT", file);
			Assert.Equal(@"\Windows", SpecialFolder.GetPath(SpecialFolderType.Windows));
			Assert.Equal(@"\", SpecialFolder.GetPath(SpecialFolderType.Personal));
		}

		[Fact]
		public void MemoryMakesANativeUnicodeString()
		{
			IntPtr handle = Memory.StringToGlobalHandleUnicode("ab€");

			Assert.Equal("ab€", Marshal.PtrToStringUni(handle));
			// Offset 6 is the fourth UTF-16 unit, right after a, b and €, and it must hold the
			// zero terminator.
			Assert.Equal(0, Marshal.ReadInt16(handle, 6));
			Memory.FreeGlobalHandle(handle);
			// A null string gives a zero handle, with nothing allocated.
			Assert.Equal(IntPtr.Zero, Memory.StringToGlobalHandleUnicode(null));
		}

		/// <summary>
		/// Code 1 counts only as IsFalse, and 0x80004005 only as failed. For 0x80070005 the test
		/// expects none of the three flags.
		/// </summary>
		[Theory]
		[InlineData(0, true, false, false)]
		[InlineData(1, false, true, false)]
		[InlineData(unchecked((int)0x80004005), false, false, true)]
		[InlineData(unchecked((int)0x80070005), false, false, false)]
		public void HResultTestsTheCode(int code, bool ok, bool isFalse, bool failed)
		{
			var result = new HResult(code);

			Assert.Equal(new[] { ok, isFalse, failed }, new[] { result.IsOk, result.IsFalse, result.IsFailed });
		}

		[Fact]
		public void HResultReadsTheLastErrorAndDisplaysThroughTheHelper()
		{
			DeviceId.EnableWorkaround = false;
			Assert.Throws<NotSupportedException>(() => new DeviceId().GetId());
			// The failed device ID call is expected to leave 50 as the last error.
			Assert.Equal(50, HResult.LastError);

			var result = new HResult(HResult.Fail);
			// Both expected answers are the buttons named as the default: No for Button2 of
			// Yes/No, and Ignore for Button3 of Abort/Retry/Ignore.
			Assert.Equal(DialogResult.No, result.Display(true, "Caption", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2));
			Assert.Equal(DialogResult.Ignore, result.Display(false, "Caption", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error, MessageBoxDefaultButton.Button3));
		}
	}
}
