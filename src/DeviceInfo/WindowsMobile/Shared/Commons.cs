/*
 * Holds the version and device-ID texts collected when the list was populated, and carries out the
 * menu commands. It copies those texts to the clipboard, shows the about box, and imports a
 * registry file chosen in SmpOpenFileForm. The registry import and the release-info helper are
 * static and need no captured state.
 */
using System;
using System.Windows.Forms;
using Zentevo.WindowsMobile.Forms;
using Zentevo.WindowsCE.IO;
using Zentevo.WindowsCE;
using Zentevo.DeviceInfo.Clients.SmartPhoneClient.Properties;

namespace Zentevo.DeviceInfo.WindowsMobile.Shared
{
	public class Commons
	{
		readonly string _versionText;
		readonly string _operatingSystemVersionText;
		readonly string _presetIdText;
		readonly string _platformIdText;

		public Commons(string versionText, string operatingSystemVersionText, 
			string presetIdText, string platformIdText)
		{
			_versionText = versionText;
			_operatingSystemVersionText = operatingSystemVersionText;
			_presetIdText = presetIdText;
			_platformIdText = platformIdText;
		}
		
		public static void ImportRegistryFile()
		{
			SmpOpenFileForm ofd = new SmpOpenFileForm();
			try
			{
				ofd.InitialDirectory = SpecialFolder.GetPath(SpecialFolderType.Personal);
				ofd.Filter = Resources.RegistryFileFilter;
				ofd.FilterIndex = 1;
				// The registry is changed only when the picker returns OK; cancelling leaves it
				// untouched and shows nothing.
				if (ofd.ShowDialog() == DialogResult.OK)
				{
					WindowsCE.Win32.Registry.ImportFromFile(ofd.FileName);
					MessageBox.Show(string.Format(Resources.RegistryFileImportSucceeded, ofd.FileName), Resources.ShortApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
				}
			}
			catch(Exception ex)
			{
				// Any failure, in the picker or the import, closes the picker if it is still open
				// and reports the file name and the exception message; the finally block disposes
				// the picker either way.
				if (ofd.Visible) { ofd.Close(); }
				MessageBox.Show(string.Format(Resources.RegistryFileImportFailed, ofd.FileName, ex.Message), Resources.ShortApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
			}
			finally
			{
				ofd.Dispose();
			}
		}

		public static string GetCompactFrameworkReleaseInfo()
		{
			string result = Core.GetCompactFrameworkReleaseInformation(Environment.Version.ToString());

			// A non-empty release text R becomes " (R)", ready to append after the version number;
			// an empty one stays empty.
			if (result != string.Empty)
			{
				result = " (" + result + ")";
			}

			return result;
		}

		public void ShowAboutBox()
		{
			MessageBox.Show("1.81" + "-SP2c\n\n" + "Copyright (c) 2005-2013" + "\n" + "Jane Example" + "\n\n" + "mailto:info@devinfo.example" + "\n" + "http://www.devinfo.example", Resources.ShortApplicationName);
		}

		public void CopyToClipboard()
		{
			string textData = "CLR: " + _versionText + "\r\n" + "OS: " + _operatingSystemVersionText + "\r\n" + "ID1: " + _presetIdText + "\r\n" + "ID2: " + _platformIdText + "\r\n";
			TextClipboard.Put(textData);
			MessageBox.Show(Resources.CopiedToClipboardMessage, Resources.ShortApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
		}
	}
}
