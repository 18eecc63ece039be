/*
 * Holds the version and device-ID strings that the form collected and turns them into user
 * actions: a clipboard text, an about box, a colour for the ID labels and a message showing the
 * resource language. The fields are readonly and set once in the constructor, so the clipboard
 * text shows the values as they were when the instance was built, not later label changes. The
 * static members, the .reg import and the framework release suffix, need no instance and can be
 * called on their own.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using Zentevo.WindowsCE;
using Zentevo.WindowsCE.IO;
using Zentevo.WindowsCE.Win32;
using Zentevo.DeviceInfo.Properties;

namespace Zentevo.DeviceInfo
{
	public class Commons
	{
		private readonly string _versionText;
		private readonly string _operatingSystemVersionText;
		private readonly string _presetIdText;
		private readonly string _platformIdText;
		private readonly DeviceIdMode _deviceIdInformation;

		public Commons(string versionText, string operatingSystemVersionText, string presetIdText
			, string platformIdText, DeviceIdMode deviceIdInformation)
		{
			_versionText = versionText;
			_operatingSystemVersionText = operatingSystemVersionText;
			_presetIdText = presetIdText;
			_platformIdText = platformIdText;
			_deviceIdInformation = deviceIdInformation;
		}

		public static void ImportRegistryFile()
		{
			OpenFileDialog dialog = new OpenFileDialog();

			try
			{
				dialog.InitialDirectory = SpecialFolder.GetPath(SpecialFolderType.Personal);
				dialog.Filter = "Registry files (*.reg)|*.reg|All files (*.*)|*.*";
				dialog.FilterIndex = 1;

				if (dialog.ShowDialog() == DialogResult.OK) 
				{
					Registry.ImportFromFile(dialog.FileName);
					MessageBox.Show("Import .reg finished.", "Info", MessageBoxButtons.OK
						, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
				}
			}
			catch (Exception e)
			{
				MessageBox.Show("Import .reg failed: " + e.Message, "Error", MessageBoxButtons.OK
					, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
			}
			finally
			{
				// Disposing in finally frees the dialog even when the import throws, because the
				// catch only reports the error and does not rethrow it.
				dialog.Dispose();
			}
		}

		public static string GetCompactFrameworkReleaseInfo()
		{
			string releaseInfo = Core.GetCompactFrameworkReleaseInformation(Environment.Version.ToString());

			// An empty lookup result stays empty; otherwise it gets a leading space and
			// parentheses, so the caller can append it straight after Environment.Version, e.g.
			// "X" becomes " (X)".
			if (releaseInfo != string.Empty)
				releaseInfo = " (" + releaseInfo + ")";

			return releaseInfo;
		}

		public void ShowAboutBox()
		{
			string burnedInLc = string.Empty;
			const string platformAndCpu = "-ppc";
			string aboutText = string.Format(
				"{0}{1}\n{2}\nCopyright (c) 2005-2012\nJohn Sample\n" +
				"\nmailto:contact@devtools.example\nhttp://www.devtools.example",
				GetVersion(), platformAndCpu, burnedInLc);

			MessageBox.Show(aboutText, "DeviceInfo");
		}

		/// <summary>
		/// Unknown, and any other mode not listed, falls through to red. This is also the colour
		/// the form uses when reading the device ID fails.
		/// </summary>
		public System.Drawing.Color GetDeviceIdColor()
		{
			switch (_deviceIdInformation)
			{
				case DeviceIdMode.Ok:
					return System.Drawing.Color.Black;
				case DeviceIdMode.Exchanged:
					return System.Drawing.Color.Blue;
				case DeviceIdMode.FromFile:
					return System.Drawing.Color.Brown;
				default:
					return System.Drawing.Color.Red;
			}
		}

		public void CopyToClipboard()
		{
			string text = "CLR: " + _versionText + "\r\n"
				+ "OS: " + _operatingSystemVersionText + "\r\n"
				+ "ID1: " + _presetIdText + "\r\n"
				+ "ID2: " + _platformIdText + "\r\n";

			TextClipboard.Put(text);
			MessageBox.Show("Information was copied to the clipboard.\n\nDo not close this application until you have pasted the information!"
				, "Info", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
		}

		public void DisplayResourceLanguage()
		{
			MessageBox.Show(Resources.Language, "Info");
		}

		private static string GetVersion()
		{
			// ShowAboutBox calls this from inside this assembly, so the calling assembly is this
			// program's own assembly.
			string version = Assembly.GetCallingAssembly().FullName;

			return version.Split(',')[1].Replace("Version=", string.Empty).Trim();
		}
	}
}
