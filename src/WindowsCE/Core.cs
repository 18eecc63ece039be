/*
 * Describes the device the code runs on. Static members query the hardware and shell directly on
 * each access: screen size and orientation, colour depth through a device context, and the
 * platform name through SystemParametersInfo, which Platform maps to a PlatformType. Instance
 * members wrap a Version, taken from the running OS or given to a constructor, and each OS
 * property calls GetInfo afresh to look it up.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Zentevo.WindowsCE.Runtime;
using System.Globalization;

namespace Zentevo.WindowsCE
{
	public partial class Core
	{
		readonly Version _version;

		public Core()
		{
			// The OS version carries a build number, so the build-specific tables in GetInfo can
			// match it.
			_version = Environment.OSVersion.Version;
		}

		public Core(int major, int minor)
		{
			_version = new Version(major, minor);
		}

		public Core(int major, int minor, int build)
		{
			// Passing -1 yields a two-part Version whose Build is also -1, and that matches only
			// wildcard entries.
			_version = build == -1 ? new Version(major, minor) : new Version(major, minor, build);
		}

		public static string DisplayInformation
		{
			get
			{
				int width;
				int height;

				GetScreenResolution(out width, out height);

				string orientation = "?";

				if (width > height)
				{
					orientation = "Landscape";
				}
				else if (width < height)
				{
					orientation = "Portrait";
				}
				else if (width == height)
				{
					orientation = "Square";
				}

				// For a 240x320 screen this gives "240x320 (Portrait)".
				return string.Format(CultureInfo.InvariantCulture, "{0}x{1} ({2})", width, height, orientation);
			}
		}

        public static long DisplayColors
        {
            get
            {
                IntPtr deviceContext = NativeMethods.GetDeviceContext(IntPtr.Zero);

                int bitsPerPixel = NativeMethods.GetDeviceCaps(deviceContext, NativeMethods.DeviceCaps.BitsPixel);

                // The device context is released once the bit depth has been read, before the
                // arithmetic.
                NativeMethods.ReleaseDeviceContext(IntPtr.Zero, deviceContext);

                // Turns colour depth into a colour count, for example 16 bits per pixel gives
                // 65536. Math.Pow returns a double, and the cast truncates it; a long holds the
                // 4294967296 colours of 32 bits per pixel.
                return (long)Math.Pow(2, bitsPerPixel);
            }
        }

		public static PlatformType Platform
		{
			get
			{
				// Upper-casing with the invariant culture makes the comparisons case-insensitive.
				// A failed lookup yields "Unknown", which maps to PlatformType.Unknown.
				string platformName = PlatformName.ToUpper(CultureInfo.InvariantCulture);
				
				if (platformName == "CEPC PLATFORM")
				{
					return PlatformType.WindowsCENet;
				}
				
				if (platformName == "POCKETPC")
				{
					return PlatformType.PocketPC;
				}
				
				if (platformName == "SMARTPHONE")
				{
					return PlatformType.SmartPhone;
				}

	            if (platformName == "WINDOWSPHONE")
	            {
	                return PlatformType.WindowsPhone;
	            }

                return PlatformType.Unknown;
			}
		}

        public static string PlatformName
        {
            get
            {
                // 32 bytes hold 16 UTF-16 characters, and the name is cut at the first null
                // character.
                var buffer = new byte[32];

                if (!NativeMethods.SystemParametersInfo(257, buffer.Length, buffer, 0))
                {
                    return "Unknown";
                }
                var rawPlatformName = Encoding.Unicode.GetString(buffer, 0, buffer.Length);
                return rawPlatformName.Substring(0, rawPlatformName.IndexOf('\0'));
            }
        }

		/// <summary>
		/// Each property rebuilds and scans all tables, so reading several properties repeats the
		/// lookup.
		/// </summary>
		public OperatingSystemName OperatingSystem
		{
			get
			{
				return GetInfo().OperatingSystemName;
			}
		}

		public string Name
		{
			get
			{
				return GetInfo().Name;
			}
		}

		public string Codename
		{
			get
			{
				return GetInfo().Codename;
			}
		}

		public string Description
		{
			get
			{
				return GetInfo().Description;
			}
		}

		public static void PlatformCheck(PlatformType[] allowedPlatforms)
		{
			PlatformType platform = Platform;

			// An empty array never returns early, so the call then throws.
			foreach (PlatformType allowedPlatform in allowedPlatforms)
			{
				if (platform == allowedPlatform)
				{
					return;
				}
			}

			throw new InvalidProgramException("Application was not built for this platform.");
		}

		public static string GetCompactFrameworkReleaseInformation(string versionNumber)
		{
			// Index 0 is the release name. For an unlisted version it is the input string itself,
			// and it is null only when the input was null.
			var information = GetCompactFrameworkInformation(versionNumber)[0];
			if (information == null)
			{
				return String.Empty;
			}
			return information;
		}

		public static string GetCompactFrameworkReleaseDate(string versionNumber)
		{
			var result = GetCompactFrameworkInformation(versionNumber)[1];
            if (result == null)
			{
				return "Unknown";
			}
			return result;
			}

		static void GetScreenResolution(out int width, out int height)
		{
			Screen screen = Screen.PrimaryScreen;
			width = screen.Bounds.Width;
			height = screen.Bounds.Height;
		}
	}
}
