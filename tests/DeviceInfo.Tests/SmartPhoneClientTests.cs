/*
 * Drives the SmartPhone client's form: its list of information rows, the item view, copying,
 * registry import through its own file picker, About, Close and resizing. Rows are read from the
 * list view as text, and the Ident values come from the simulated registry. The UI culture is
 * pinned wherever the language row is checked. Copying ends up in clipboard.txt below the device
 * root, and the test reads that file directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zentevo.WindowsCE;
using Zentevo.WindowsCE.Win32;
using SmartPhoneForm = Zentevo.DeviceInfo.Clients.SmartPhoneClient.DeviceInfoForm;

namespace Zentevo.Tests
{
	/// <summary>
	/// The SmartPhone client, driven through its form as its Main starts it.
	/// </summary>
	public class SmartPhoneClientTests : DeviceTest
	{
		/// <summary>
		/// Only the SmartPhone row may start; the PocketPC row expects the form's constructor to
		/// throw the platform refusal.
		/// </summary>
		[Theory]
		[InlineData("SmartPhone", true)]
		[InlineData("PocketPC", false)]
		public void StartsOnlyOnSmartPhone(string platform, bool starts)
		{
			Platform(platform);
			StartsOrIsRefused(() => new SmartPhoneForm(), starts);
		}

		[Fact]
		public void ListShowsEverySection()
		{
			Platform("SmartPhone");
			DeviceIdentifier("aabbccddeeff:00112233445566778899");
			// Eight bits per pixel makes the colour row read 256.
			Environment.SetEnvironmentVariable("COREDLL_BITSPIXEL", "8");
			WriteIdent("Name", "Owner");
			WriteIdent("Desc", "Phone");
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			// The language row follows the UI culture, so it is pinned to en-US and restored in
			// finally for later tests on this thread.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
			try
			{
				using (var form = new SmartPhoneForm())
				{
					// The OS row is expected without 'Microsoft '.
					string os = Environment.OSVersion.ToString().Replace("Microsoft ", string.Empty);
					var screen = Screen.PrimaryScreen.Bounds;
					// Each section ends with an empty row except the last. The ID halves are
					// expected in put-back order, followed by the word Exchanged.
					Assert.Equal(new[]
					{
						"-- VERSION INFORMATION: --", "Platform:SmartPhone", "CLR:" + Environment.Version + " (" + Environment.Version + ")",
						"OS:" + os, "Name:" + new Core().Name, "Codename:" + new Core().Codename, string.Empty,
						"-- DEVICE IDENTIFIER: --", "00 11 22 33 44 55 66 77 88 99", "aa bb cc dd ee ff", "Exchanged", string.Empty,
						"-- DEVICE INFORMATION --", "Name:Owner", "Description:Phone", string.Empty,
						"-- DISPLAY INFORMATION: --", screen.Width + "x" + screen.Height + " (Landscape)", "Colors:256", string.Empty,
						"-- LANGUAGE: --", "English (United States) (en-US)"
					}, Rows(form));
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = culture;
			}
		}

		[Fact]
		public void ListSaysNotSupportedAndEmptyWithoutIdAndIdent()
		{
			Platform("SmartPhone");
			DeviceId.EnableWorkaround = false;
			// Name is written empty and Desc is never written, yet both are expected to show as
			// Empty.
			WriteIdent("Name", string.Empty);
			using (var form = new SmartPhoneForm())
			{
				string[] rows = Rows(form);
				// Skip(7) passes the version section's seven rows, its blank row included, so rows
				// 7 to 9 are the shortened ID section. Row 10 is the next header, and rows 11 and
				// 12 hold the two Ident values.
				Assert.Equal(new[] { "-- DEVICE IDENTIFIER: --", "Not supported", string.Empty }, rows.Skip(7).Take(3));
				Assert.Equal(new[] { "Name:Empty", "Description:Empty" }, rows.Skip(11).Take(2));
			}
		}

		[Fact]
		public void ViewItemShowsTheSelectedRowFromMenuOrEnter()
		{
			Platform("SmartPhone");
			using (var form = new SmartPhoneForm())
			{
				var list = Field<ListView>(form, "MainListView");
				form.Show();
				// With nothing selected, View Item opens no box.
				Assert.Empty(Modals(() => Click(form, "ViewItemMenuItem")));

				list.Items[1].Selected = true;
				Assert.Equal(new[] { "DevInfo: Platform:SmartPhone" }, Modals(() => Click(form, "ViewItemMenuItem")));

				list.Items[1].Selected = false;
				list.Items[2].Selected = true;
				// OnKeyPress is protected, so reflection calls it to press Enter ('\r') on the
				// list.
				MethodInfo keyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic);
				var boxes = Modals(() => keyPress.Invoke(list, new object[] { new KeyPressEventArgs('\r') }));
				Assert.Equal(new[] { "DevInfo: " + list.Items[2].Text }, boxes);
			}
		}

		[Fact]
		public void CopyDetailsPutsTheLinesOnTheClipboard()
		{
			Platform("SmartPhone");
			DeviceIdentifier("00112233445566778899:aabbccddeeff");
			using (var form = new SmartPhoneForm())
			{
				var boxes = Modals(() => Click(form, "CopyToClipboardMenuItem"));

				string[] rows = Rows(form);
				Assert.Equal(new[] { "DevInfo: Copied the item details to the clipboard." }, boxes);
				// Substring(4) drops 'CLR:' and Substring(3) drops 'OS:', so the file must repeat
				// the list's values after 'CLR: ' and 'OS: '.
				Assert.Equal("CLR: " + rows[2].Substring(4) + "\r\nOS: " + rows[3].Substring(3)
					+ "\r\nID1: 00 11 22 33 44 55 66 77 88 99\r\nID2: aa bb cc dd ee ff\r\n", File.ReadAllText(Path.Combine(Root, "clipboard.txt")));
			}
		}

		[Theory]
		[InlineData("[HKEY_LOCAL_MACHINE\\Ident]\r\n\"Name\"=\"Owner\"\r\n", "DevInfo: Registry file '{0}' successfully imported.")]
		[InlineData("[HKEY_LOCAL_MACHINE\\Ident]\r\nName=Owner\r\n", "DevInfo: Importing registry file '{0}' failed: Invalid registry file content: 'Name=Owner'")]
		public void ImportRegistryFileImportsThePickedFile(string content, string message)
		{
			Platform("SmartPhone");
			string folder = Path.Combine(Root, "My Documents", "Registry");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "owner.reg"), content, Encoding.Unicode);
			// The text file lies beside the .reg file, yet the picker is expected to list only
			// owner.reg.
			File.WriteAllText(Path.Combine(folder, "notes.txt"), "-");
			using (var form = new SmartPhoneForm())
			{
				string[] folders = null, files = null;
				var boxes = Modals(() => Click(form, "ImportRegistryFileMenuItem"), dialog =>
				{
					folders = Items(Field<ComboBox>(dialog, "FolderComboBox").Items);
					ListView list = Field<ListView>(dialog, "FilesListView");
					files = Items(list.Items);
					// Selecting the first file and clicking OK hands the pick back to the form,
					// which then imports it.
					list.Items[0].Selected = true;
					Click(dialog, "OkMenuItem");
				});

				Assert.Equal(new[] { "Registry" }, folders);
				Assert.Equal(new[] { "owner.reg" }, files);
				Assert.Equal(new[] { "Open", string.Format(message, Path.Combine(folder, "owner.reg")) }, boxes);
				// Only a successful import leaves Owner; otherwise the read falls back to 'none'.
				Assert.Equal(message.Contains("success") ? "Owner" : "none", ReadString(RegistryHiveKey.LocalMachine, "Ident", "Name"));
			}
		}

		[Fact]
		public void AboutShowsVersionAndCopyright()
		{
			Platform("SmartPhone");
			using (var form = new SmartPhoneForm())
			{
				Assert.Equal(new[] { "DevInfo: 1.81-SP2c\n\nCopyright (c) 2005-2013\nJane Example\n\nmailto:info@devinfo.example\nhttp://www.devinfo.example" },
					Modals(() => Click(form, "AboutMenuItem")));
			}
		}

		[Fact]
		public void CloseEndsTheProgram()
		{
			Platform("SmartPhone");
			using (var form = new SmartPhoneForm())
			{
				Assert.True(RunUntilClosed(form, () => Click(form, "CloseMenuItem")));
			}
		}

		[Fact]
		public void ResizeMakesTheListFillTheWindow()
		{
			Platform("SmartPhone");
			using (var form = new SmartPhoneForm())
			{
				form.Size = new System.Drawing.Size(300, 250);
				ListView list = Field<ListView>(form, "MainListView");
				// The list is expected at full width 300, one pixel above the top and 252 tall,
				// two pixels more than the 250 set on the form.
				Assert.Equal(new System.Drawing.Rectangle(0, -1, 300, 252), list.Bounds);
			}
		}

		static void WriteIdent(string name, string value)
		{
			// Writes one Ident value below LocalMachine, where the list's device section reads it.
			var registry = new Registry { Mode = RegistryMode.Write, Location = RegistryHiveKey.LocalMachine, Section = "Ident" };
			registry.Transfer(name, ref value, string.Empty);
		}

		static string[] Rows(Form form)
		{
			return Items(Field<ListView>(form, "MainListView").Items);
		}
	}
}
