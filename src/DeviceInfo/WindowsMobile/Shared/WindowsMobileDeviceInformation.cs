/*
 * Gathers platform, runtime, OS, device-ID, owner, display and language facts and streams them as
 * sectioned rows through the given IDeviceInfoListStrategy, so the same sequence can feed
 * different list views. Populate writes the rows in a fixed order. As its last step it builds the
 * Commons object holding the texts the clipboard command needs.
 */
using System;
using Zentevo.WindowsCE;
using Zentevo.Text;
using Zentevo.WindowsCE.Win32;
using Zentevo.DeviceInfo.Clients.SmartPhoneClient.Properties;

namespace Zentevo.DeviceInfo.WindowsMobile.Shared
{
	public class WindowsMobileDeviceInformation
	{
		readonly IDeviceInfoListStrategy _deviceInfoListStrategy;
		/// <summary>
		/// Null until Populate has run; the Commons property returns it as is.
		/// </summary>
		Commons _commons;

		public WindowsMobileDeviceInformation(IDeviceInfoListStrategy deviceInfoListStrategy)
		{
			_deviceInfoListStrategy = deviceInfoListStrategy;
		}

		public Commons Commons
		{
			get { return _commons; }
		}

		public void Populate()
		{
			// These stay "?" if reading the device IDs throws before they are assigned, so the
			// clipboard text still has a value.
			string presetId = "?";
			string platformId = "?";
			string clr;

			Core core = new Core();

			AddHeader(Resources.VersionInformation);
			AddValue(Resources.PlatformLabel + Core.PlatformName);
			// clr keeps the version text without the label; the clipboard line puts its own in front.
			AddValue(Resources.ClrLabel + (clr = Environment.Version + Commons.GetCompactFrameworkReleaseInfo()));
			AddValue(Resources.OsLabel + Environment.OSVersion.ToString().Replace("Microsoft ", string.Empty));
			AddValue(Resources.NameLabel + core.Name);
			AddValue(Resources.CodenameLabel + core.Codename);
			AddFooter();

			try
			{
				AddHeader(Resources.DeviceIdentifier);
				DeviceId deviceIdentifier = new DeviceId();
				AddValue(presetId = deviceIdentifier.GetPresetId());
				AddValue(platformId= deviceIdentifier.GetPlatformId());
				DeviceIdMode idMode = deviceIdentifier.Information;
				AddValue(idMode.ToString());
			}
			catch{AddValue(Resources.NotSupported);}
			AddFooter();

			AddHeader(Resources.DeviceInformation);
			AddValue(Resources.NameLabel + GetUserGivenDeviceName());
			AddValue(Resources.DescriptionLabel + GetUserGivenDeviceDescription());
			AddFooter();
			
			AddHeader(Resources.DisplayInformation);
			AddValue(Core.DisplayInformation);
			AddValue(Resources.ColorsLabel + Core.DisplayColors);
			AddFooter();
			AddHeader(Resources.LanguageText);
			// The language section closes without a footer row, since it is the last one.
			AddValue(string.Format(Resources.LanguageValue, System.Globalization.CultureInfo.CurrentUICulture.DisplayName, System.Globalization.CultureInfo.CurrentUICulture.Name));

			_commons = new Commons(clr, Environment.OSVersion.ToString().Replace("Microsoft ", string.Empty), presetId, platformId);
		}

		static string GetUserGivenDeviceName()
		{
			return GetUserGivenText("Name");
		}

		static string GetUserGivenDeviceDescription()
		{
			return GetUserGivenText("Desc");
		}

		static string GetUserGivenText(string valueName)
		{
			string result = string.Empty;
			Registry registry = new Registry();
			registry.Mode = RegistryMode.Read;
			registry.Location = RegistryHiveKey.LocalMachine;
			registry.Section = @"Ident";
			registry.Transfer(valueName, ref result, string.Empty);

			// A missing or empty value under LocalMachine\Ident shows as the resource placeholder
			// rather than as a blank.
			if (StringUtility.IsNullOrEmpty(result))
			{
				return Resources.Empty;
			}

			return result;
		}

		void AddHeader(string text)
		{
			_deviceInfoListStrategy.AddHeader(text);
		}

		void AddValue(string text)
		{
			_deviceInfoListStrategy.AddValue(text);
		}

		void AddFooter()
		{
			_deviceInfoListStrategy.AddFooter();
		}
	}
}
