/*
 * Checks Registry's typed value transfer, its software locations and defaults, and the .reg
 * importer, all against the simulated registry of each test's device. A Registry object is set up
 * with a mode, a hive location and a section. Transfer then either writes the ref value or reads
 * it back into the same variable, falling back to the given default. Raw coredll key calls serve
 * only to see which key handle the device would hand out next, so a key left open shows up as a
 * changed handle.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;
using Zentevo.WindowsCE.Win32;

namespace Zentevo.Tests
{
	public class RegistryTests : DeviceTest
	{
		/// <summary>
		/// Every hive location must carry all five value types there and back.
		/// </summary>
		[Theory]
		[InlineData(RegistryHiveKey.CurrentUserSoftware)]
		[InlineData(RegistryHiveKey.LocalMachineSoftware)]
		[InlineData(RegistryHiveKey.CurrentUserRoot)]
		[InlineData(RegistryHiveKey.LocalMachine)]
		[InlineData(RegistryHiveKey.ClassesRoot)]
		public void TransfersEachTypeBothWays(RegistryHiveKey location)
		{
			int freeHandle = FreeKeyHandle();
			var registry = new Registry("Maker", "App") { Mode = RegistryMode.Write, Location = location, Section = "Settings" };
			string text = "Grüße €";
			int number = -7;
			bool flag = true;
			Color colour = Color.FromArgb(10, 20, 30);
			// The second entry holds a space, so a list entry must not be split on it.
			string[] list = { "a", "b c" };
			registry.Transfer("Text", ref text, "x");
			registry.Transfer("Number", ref number, 1);
			registry.Transfer("Flag", ref flag, false);
			registry.Transfer("Colour", ref colour, Color.White);
			registry.Transfer("List", ref list, new[] { "x" });

			// Each variable is cleared, and each default differs from the written value, so a
			// passing assertion proves the value came from the registry.
			registry.Mode = RegistryMode.Read;
			text = null;
			number = 0;
			flag = false;
			colour = Color.Empty;
			list = null;
			registry.Transfer("Text", ref text, "x");
			registry.Transfer("Number", ref number, 1);
			registry.Transfer("Flag", ref flag, false);
			registry.Transfer("Colour", ref colour, Color.White);
			registry.Transfer("List", ref list, new[] { "x" });
			Assert.Equal("Grüße €", text);
			Assert.Equal(-7, number);
			Assert.True(flag);
			Assert.Equal(Color.FromArgb(10, 20, 30), colour);
			Assert.Equal(new[] { "a", "b c" }, list);
			// every key that the transfers opened or created is closed again
			Assert.Equal(freeHandle, FreeKeyHandle());
		}

		[Fact]
		public void SoftwareLocationsLieBelowMakerAndApplication()
		{
			// With maker and application set, the Software location is expected to resolve to
			// Software\Maker\App\Settings below HKEY_LOCAL_MACHINE. The read through the plain
			// LocalMachine location shows this.
			var registry = new Registry("Maker", "App") { Mode = RegistryMode.Write, Location = RegistryHiveKey.LocalMachineSoftware, Section = "Settings" };
			int number = 5;
			registry.Transfer("Number", ref number, 0);

			var root = new Registry { Location = RegistryHiveKey.LocalMachine, Section = @"Software\Maker\App\Settings" };
			number = 0;
			root.Transfer("Number", ref number, 0);
			Assert.Equal(5, number);
		}

		[Fact]
		public void ReadsDefaultsForAMissingKeyOrValue()
		{
			// No mode is set and the section does not exist, so each transfer is expected to yield
			// its default.
			var registry = new Registry("Maker", "App") { Section = "Missing" };
			string text = null;
			int number = 0;
			bool flag = false;
			Color colour = Color.Empty;
			string[] list = null;
			registry.Transfer("Text", ref text, "default");
			registry.Transfer("Number", ref number, 3);
			registry.Transfer("Flag", ref flag, true);
			registry.Transfer("Colour", ref colour, Color.FromArgb(1, 2, 3));
			registry.Transfer("List", ref list, new[] { "a", "b" });
			Assert.Equal(new object[] { "default", 3, true, Color.FromArgb(1, 2, 3) }, new object[] { text, number, flag, colour });
			Assert.Equal(new[] { "a", "b" }, list);

			// Writing another value creates the key, yet Number stays missing, so the next read
			// still yields its default, 4.
			registry.Mode = RegistryMode.Write;
			registry.Transfer("Other", ref number, 0);
			registry.Mode = RegistryMode.Read;
			registry.Transfer("Number", ref number, 4);
			Assert.Equal(4, number);
		}

		[Fact]
		public void ImportsARegistryFile()
		{
			// The file mixes a comment, a blank line, escaped backslashes and quotes, a default
			// value '@', a header with spaces around it and a bare hive. dword:0000001f is hex and
			// reads back as 31.
			string file = Write(
				"; a comment",
				"",
				"[HKEY_CURRENT_USER\\Software\\Test]",
				"\"Count\"=dword:0000001f",
				"\"Path\"=\"C:\\\\Temp\\\\\\\"x\\\"\"",
				"@=\"default\"",
				"  [HKEY_LOCAL_MACHINE\\Ident]  ",
				"\"Name\"=\"Owner\"",
				"[HKEY_CLASSES_ROOT]",
				"\"Top\"=dword:00000002");

			Registry.ImportFromFile(file);

			Assert.Equal(31, ReadInt(RegistryHiveKey.CurrentUserRoot, @"Software\Test", "Count"));
			Assert.Equal("C:\\Temp\\\"x\"", ReadString(RegistryHiveKey.CurrentUserRoot, @"Software\Test", "Path"));
			// The default value is read under an empty name.
			Assert.Equal("default", ReadString(RegistryHiveKey.CurrentUserRoot, @"Software\Test", string.Empty));
			Assert.Equal("Owner", ReadString(RegistryHiveKey.LocalMachine, "Ident", "Name"));
			// A bare hive header puts values at the hive itself, which is read with a null
			// section.
			Assert.Equal(2, ReadInt(RegistryHiveKey.ClassesRoot, null, "Top"));
		}

		[Fact]
		public void RefusesWhatItCannotImport()
		{
			string missing = Path.Combine(Root, "missing.reg");
			Assert.Equal("File '" + missing + "' not found.", Assert.Throws<FileNotFoundException>(() => Registry.ImportFromFile(missing)).Message);

			string good = Write("[HKEY_LOCAL_MACHINE\\Ident]");
			// The importer's constructor refuses the RegEdit4 type; the file it is given is well
			// formed.
			Assert.Equal("Unsupported file type 'RegEdit4'.", Assert.Throws<IOException>(() => new RegistryFileImporter(good, RegistryFileType.RegEdit4)).Message);

			string badLine = Write("[HKEY_LOCAL_MACHINE\\Ident]", "Name=Owner");
			Assert.Equal("Invalid registry file content: 'Name=Owner'", Assert.Throws<InvalidOperationException>(() => Registry.ImportFromFile(badLine)).Message);

			string badValue = Write("[HKEY_LOCAL_MACHINE\\Ident]", "\"Data\"=hex:01,02");
			Assert.Equal("Unsupported type of value: 'hex:01,02'", Assert.Throws<NotSupportedException>(() => Registry.ImportFromFile(badValue)).Message);

			// HKEY_USERS is refused when its header is reached. The read after it shows the value
			// under that header was not written below the earlier section either.
			string badHive = Write("[HKEY_CURRENT_USER\\Software]", "[HKEY_USERS\\Software\\Imp]", "\"Other\"=\"x\"");
			Assert.Equal("Invalid registry file content: 'HKEY_USERS'", Assert.Throws<NotSupportedException>(() => Registry.ImportFromFile(badHive)).Message);
			Assert.Equal("none", ReadString(RegistryHiveKey.CurrentUserRoot, @"Software\Software\Imp", "Other"));
		}

		string Write(params string[] lines)
		{
			// A fresh name per call keeps the files of one test apart; they go away with the root
			// folder.
			string file = Path.Combine(Root, Guid.NewGuid().ToString("N") + ".reg");
			File.WriteAllLines(file, lines, Encoding.Unicode);
			return file;
		}

		[DllImport("coredll", EntryPoint = "RegCreateKeyExW", CharSet = CharSet.Unicode)]
		static extern int RegCreateKeyEx(uint key, string subKey, int reserved, string className, int options, int access, IntPtr security, out int result, out int disposition);

		[DllImport("coredll")]
		static extern int RegCloseKey(int key);

		/// <summary>
		/// The handle that the device gives out next: the lowest one that no open key holds.
		/// </summary>
		static int FreeKeyHandle()
		{
			int handle, disposition;
			// The probe key is created and closed at once, so the handle returned is the next free
			// one both before and after the probe.
			Assert.Equal(0, RegCreateKeyEx(0x80000002, "Probe", 0, null, 0, 0, IntPtr.Zero, out handle, out disposition));
			RegCloseKey(handle);
			return handle;
		}

		static int ReadInt(RegistryHiveKey location, string section, string name)
		{
			// -1 is both the start value and the default, so a missing value reads as -1.
			int value = -1;
			new Registry { Location = location, Section = section }.Transfer(name, ref value, -1);
			return value;
		}
	}
}
