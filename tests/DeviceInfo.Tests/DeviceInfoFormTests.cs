/*
 * Drives the DeviceInfo main form through its private fields and menu items after setting the
 * platform and device ID through environment variables. Clicks that open message boxes or dialogs
 * run inside Modals, whose timer records each modal window and then hands it to a handler or
 * closes it; without that, the click would block. Close is run through a real message loop, so the
 * test can tell whether the form ends that loop itself.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;
using Zentevo.DeviceInfo;
using Zentevo.WindowsCE;
using Zentevo.WindowsCE.Win32;

namespace Zentevo.Tests
{
	/// <summary>
	/// Program DeviceInfo (Pocket PC / Windows CE .NET), driven through its form as Main starts it.
	/// </summary>
	public class DeviceInfoFormTests : DeviceTest
	{
		/// <summary>
		/// Only the Pocket PC and CEPC rows may start. The others expect the form's constructor to
		/// throw the platform refusal.
		/// </summary>
		[Theory]
		[InlineData("PocketPC", true)]
		[InlineData("CEPC Platform", true)]
		[InlineData("SmartPhone", false)]
		[InlineData(null, false)]
		public void StartsOnlyOnPocketPCAndCEPC(string platform, bool starts)
		{
			Platform(platform);
			StartsOrIsRefused(() => new DeviceInfoForm(), starts);
		}

		/// <summary>
		/// The colour of the ID labels marks the source. Black is for an ID read in order and blue
		/// for swapped halves. Brown is for the fallback file. Red is for a failed read with the
		/// workaround off, when both labels say Not supported.
		/// </summary>
		[Theory]
		[InlineData("00112233445566778899:aabbccddeeff", true, "00 11 22 33 44 55 66 77 88 99", "aa bb cc dd ee ff", "Black")]
		[InlineData("aabbccddeeff:00112233445566778899", true, "00 11 22 33 44 55 66 77 88 99", "aa bb cc dd ee ff", "Blue")]
		[InlineData(null, true, null, null, "Brown")]
		[InlineData(null, false, "Not supported.", "Not supported.", "Red")]
		public void MainWindowShowsVersionsAndTheColouredId(string deviceId, bool workaround, string id1, string id2, string colour)
		{
			Platform("PocketPC");
			DeviceIdentifier(deviceId);
			DeviceId.EnableWorkaround = workaround;
			using (var form = new DeviceInfoForm())
			{
				Assert.Equal(Environment.Version + " (" + Environment.Version + ")", Field<Label>(form, "VersionText").Text);
				Assert.Equal(Environment.OSVersion.ToString(), Field<Label>(form, "OperatingSystemVersionText").Text);
				Label presetId = Field<Label>(form, "PresetIdText");
				Label platformId = Field<Label>(form, "PlatformIdText");
				// A null expectation stands for a fallback ID, whose bytes vary, so only its start
				// can be compared.
				if (id1 == null)
				{
					// from the fallback file: its fixed marker bytes
					Assert.StartsWith("4c 00 ", presetId.Text);
					Assert.StartsWith("00 00 ", platformId.Text);
				}
				else
				{
					Assert.Equal(id1, presetId.Text);
					Assert.Equal(id2, platformId.Text);
				}
				Assert.Equal(Color.FromName(colour), presetId.ForeColor);
				Assert.Equal(Color.FromName(colour), platformId.ForeColor);
			}
		}

		[Fact]
		public void ResizeStretchesTheLabelsAndLeavesRoomForAScrollBar()
		{
			Platform("PocketPC");
			using (var form = new DeviceInfoForm())
			{
				// At width 400 the labels are expected to keep an 8-pixel margin on each side: 400
				// - 2 × 8 = 384. The value label starts at 44 beside its caption, so 400 - 44 - 8
				// = 348.
				form.Width = 400;
				Assert.Equal(8, Field<Label>(form, "VersionInfoLabel").Left);
				Assert.Equal(384, Field<Label>(form, "VersionInfoLabel").Width);
				Assert.Equal(44, Field<Label>(form, "VersionText").Left);
				Assert.Equal(348, Field<Label>(form, "VersionText").Width);
				Assert.Equal(384, Field<Label>(form, "PlatformIdText").Width);

				// a control below the window's bottom: the device's scroll bar (13) is left out
				form.Height = 200;
				// At width 300 the margins alone would give 284, and the expected 271 is 284 - 13.
				// For the value label the same gives 300 - 44 - 8 - 13 = 235.
				form.Width = 300;
				Assert.Equal(271, Field<Label>(form, "PresetIdText").Width);
				Assert.Equal(235, Field<Label>(form, "OperatingSystemVersionText").Width);
			}
		}

		[Fact]
		public void CopyToClipboardPutsTheLinesOnTheClipboard()
		{
			Platform("PocketPC");
			DeviceIdentifier("00112233445566778899:aabbccddeeff");
			using (var form = new DeviceInfoForm())
			{
				// The copy reports through one box. The clipboard text ends every line with CR LF,
				// the last one included.
				var boxes = Modals(() => Click(form, "CopyToClipboardMenuItem"));

				Assert.Equal(new[] { "Info: Information was copied to the clipboard.\n\nDo not close this application until you have pasted the information!" }, boxes);
				Assert.Equal("CLR: " + Field<Label>(form, "VersionText").Text + "\r\nOS: " + Environment.OSVersion
					+ "\r\nID1: 00 11 22 33 44 55 66 77 88 99\r\nID2: aa bb cc dd ee ff\r\n", TextClipboard.Get());
			}
		}

		[Theory]
		[InlineData("[HKEY_LOCAL_MACHINE\\Ident]\r\n\"Name\"=\"Owner\"\r\n", "Info: Import .reg finished.")]
		[InlineData("[HKEY_LOCAL_MACHINE\\Ident]\r\nName=Owner\r\n", "Error: Import .reg failed: Invalid registry file content: 'Name=Owner'")]
		public void ImportRegPutsThePickedFileInTheRegistry(string content, string message)
		{
			Platform("PocketPC");
			// The file goes in the simulated My Documents below the test's root and is written as
			// UTF-16.
			string file = Path.Combine(Root, "My Documents", "owner.reg");
			using (var form = new DeviceInfoForm())
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, content, Encoding.Unicode);

				// The first modal window is the open-file dialog, which PickFile handles; the
				// second is the result box, which Modals closes.
				var boxes = Modals(() => Click(form, "ImportRegistryFileMenuItem"), dialog => PickFile(dialog, file));

				Assert.Equal(new[] { "Open", message }, boxes);
				// A failed import must leave the value absent, so the read returns its 'none'
				// default.
				Assert.Equal(message.StartsWith("Info") ? "Owner" : "none", ReadString(RegistryHiveKey.LocalMachine, "Ident", "Name"));
			}
		}

		[Fact]
		public void LanguageShowsTheResourcesLanguage()
		{
			Platform("PocketPC");
			using (var form = new DeviceInfoForm())
			{
				Assert.Equal(new[] { "Info: English" }, Modals(() => Click(form, "LanguageMenuItem")));
			}
		}

		[Fact]
		public void AboutShowsVersionAndCopyright()
		{
			Platform("PocketPC");
			using (var form = new DeviceInfoForm())
			{
				var boxes = Modals(() => Click(form, "AboutMenuItem"));

				// The version is read from the assembly, so the expectation holds however the
				// version changes.
				Assert.Equal(new[] { "DeviceInfo: " + typeof(DeviceInfoForm).Assembly.GetName().Version + "-ppc\n\nCopyright (c) 2005-2012\nJohn Sample\n"
					+ "\nmailto:contact@devtools.example\nhttp://www.devtools.example" }, boxes);
			}
		}

		[Fact]
		public void CloseEndsTheProgram()
		{
			Platform("PocketPC");
			using (var form = new DeviceInfoForm())
			{
				// RunUntilClosed gives false only when the five-second deadline had to close the
				// form, so true means the menu item ended the loop itself.
				Assert.True(RunUntilClosed(form, () => Click(form, "CloseMenuItem")));
			}
		}

		/// <summary>
		/// Picks a file in the Mono open-file dialog: its name in the file name box, then Open.
		/// </summary>
		static void PickFile(Form dialog, string file)
		{
			// Comparing the exact type leaves out any ComboBox subclass. The empty-text check
			// picks the file name box over boxes that already show text.
			foreach (Control control in dialog.Controls)
			{
				if (control.GetType() == typeof(ComboBox) && control.Text.Length == 0)
				{
					control.Text = file;
				}
			}
			// A second pass over the controls makes sure the name is in place before Open is
			// clicked, whatever order the controls come in.
			foreach (Control control in dialog.Controls)
			{
				if (control is Button && control.Text == "Open")
				{
					((Button)control).PerformClick();
				}
			}
		}
	}
}
