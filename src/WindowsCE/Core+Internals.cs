/*
 * Maps a version number to descriptive release data. GetCompactFrameworkInformation matches an
 * exact four-part version string and returns a two-element array of release name and release text,
 * which Core's public methods read at index 0 and 1. For the operating system, GetInfo joins the
 * per-family Info tables into one ArrayList and scans them in order against the instance's
 * _version, so the first matching entry wins. Entries built without a build number carry Build -1
 * and match on major and minor alone; the others also require an exact build match.
 */
using System.Collections;

namespace Zentevo.WindowsCE
{
	public partial class Core
	{
        /// <summary>
        /// Matching is by exact string, so a version such as "1.0.2268" without the trailing ".0"
        /// matches no case and goes to the default branch.
        /// </summary>
        private static string[] GetCompactFrameworkInformation(string versionNumber)
        {
            switch (versionNumber)
            {
                case "1.0.2268.0":
                {
                    return new[] {"1.0 RTM", "Late 2002"};
                }

                case "1.0.3111.0":
                {
                    return new[] {"1.0 SP1", "Unknown"};
                }

                case "1.0.3316.0":
                {
                    return new[] {"1.0 SP2", "Unknown"};
                }

                case "1.0.4292.0":
                {
                    return new[] {"1.0 SP3", "January 2005"};
                }

                case "2.0.5238.0":
                {
                    return new[] {"2.0 RTM", "October 2005"};
                }

                case "2.0.6129.0":
                {
                    return new[] {"2.0 SP1", "June 2006"};
                }

                case "2.0.7045.0":
                {
                    return new[] {"2.0 SP2", "March 2007"};
                }

                case "3.5.7066.0":
                {
                    return new[] {"3.5 Beta 1", "May 2007"};
                }

                case "3.5.7121.0":
                {
                    return new[] {"3.5 Beta 2", "Unknown"};
                }

                case "3.5.7283.0":
                {
                    return new[] {"3.5 RTM", "November 19, 2007"};
                }

                case "3.7.8345.0":
                {
                    return new[] {"3.7", "2009, Unknown"};
                }

                case "3.7.10179.0":
                {
                    return new[] {"3.7", "2010"};
                }

                case "3.7.10218.0":
                {
                    return new[] {"3.7", "2011, Unknown"};
                }

                case "3.7.11140.0":
                {
                    return new[] {"3.7", "2011"};
                }

                default:
                {
                    // Unlisted versions echo the input as the release name. A null versionNumber
                    // also lands here, because a null string matches no case constant, giving
                    // {null, "Unknown"}; GetCompactFrameworkReleaseInformation turns that null
                    // into an empty string.
                    return new[] {versionNumber, "Unknown"};
                }
            }
        }

		/// <summary>
		/// Immutable description of one OS release, where Build -1 marks an entry that applies to
		/// every build of its major.minor pair.
		/// </summary>
		private struct Info
		{
			public readonly int Major;
			public readonly int Minor;
			public readonly int Build;
			public readonly OperatingSystemName OperatingSystemName;
			public readonly string Name;
			public readonly string Codename;
			public readonly string Description;

			/// <summary>
			/// Chains to the full constructor with Build -1 and a null Description, so entries made
			/// this way act as wildcard matches in GetInfo and report a null Description.
			/// </summary>
			public Info(int major, int minor, OperatingSystemName operatingSystemName, string name, string codename) :
				this(major, minor, -1, operatingSystemName, name, codename, null)
			{
			}

			public Info(int major, int minor, int build, OperatingSystemName operatingSystemName, string name, string codename, string description)
			{
				Major = major;
				Minor = minor;
				Build = build;
				OperatingSystemName = operatingSystemName;
				Name = name;
				Codename = codename;
				Description = description;
			}
		}

		private static Info[] GetWindowsCe1xInformationArray()
		{
			return new[]
			{
				new Info(1, 0, OperatingSystemName.MicrosoftWindowsCE10, "Microsoft Windows CE 1.0", "Pegasus, Alder")
			};
		}

		private static Info[] GetWindowsCe2xInformationArray()
		{
			return new[]
			{
				new Info(2, 0, OperatingSystemName.MicrosoftWindowsCE20, "Microsoft Windows CE 2.0", "Mercury, Apollo"),
				new Info(2, 1, OperatingSystemName.MicrosoftWindowsCE21, "Microsoft Windows CE 2.1", "Birch, Gryphon"),
				new Info(2, 11, OperatingSystemName.MicrosoftWindowsCE211, "Microsoft Windows CE 2.11", "Wyvern, Jupiter, Orion, Hermes, Goldeneye"),
				new Info(2, 12, OperatingSystemName.MicrosoftWindowsCE212, "Microsoft Windows CE 2.12", "Unknown")
			};
		}

		private static Info[] GetWindowsCe3xInformationArray()
		{
			return new[]
			{
				new Info(3, 0, OperatingSystemName.MicrosoftPocketPC, "Microsoft Pocket PC", "Cedar, Galileo, Rapier, Merlin, Stinger")
			};
		}

		private static Info[] GetWindowsCe4xInformationArray()
		{
			// Minor 2 and minor 20 are separate entries because Version compares integers: 4.2 has
			// Minor 2 and 4.20 has Minor 20, so both forms a device might report resolve to the
			// same name.
			return new[]
			{
				new Info(4, 0, OperatingSystemName.WindowsCE40OrWindowsCEDotNet, "Windows CE 4.0 / Windows CE .NET", "Talisker"),
				new Info(4, 1, OperatingSystemName.WindowsCE41, "Windows CE 4.1", "Jameson"),
				new Info(4, 2, OperatingSystemName.WindowsMobile2003OrWindowsCE42, "Windows Mobile 2003 / Windows CE 4.2", "McKendric, Ozone"),
				new Info(4, 20, OperatingSystemName.WindowsMobile2003OrWindowsCE42, "Windows Mobile 2003 / Windows CE 4.2", "McKendric, Ozone"),
				new Info(4, 21, OperatingSystemName.WindowsMobile2003SE, "Windows Mobile 2003 SE", "Ozone Update")
			};
		}

		private static Info[] GetWindowsCe5xInformationArray()
		{
			return new[]
			{
				new Info(5, 0, OperatingSystemName.WindowsCE50, "Windows CE 5.0", "Macallan"),
				new Info(5, 1, OperatingSystemName.MicrosoftWindowsMobile5, "Microsoft Windows Mobile 5.0", "Magneto"),
				new Info(5, 2, OperatingSystemName.MicrosoftWindowsMobile6, "Microsoft Windows Mobile 6.0", "Crossbow")
			};
		}

		private static Info[] GetWindowsPhone7InformationArray()
		{
			// Every entry here sets a build, so a 7.0 device matches only at one of these exact
			// builds; for example 7.0.7390 resolves to the second NoDo entry, while 7.0.7500
			// matches nothing and gets GetInfo's default.
			return new[]
			{
				new Info(7, 0, 6414, OperatingSystemName.WindowsPhone7, "Windows Phone 7", "Photon", "July 'Beta'"),
                new Info(7, 0, 7004, OperatingSystemName.WindowsPhone7, "Windows Phone 7", "Photon", "-"),
                new Info(7, 0, 7008, OperatingSystemName.WindowsPhone7, "Windows Phone 7", "Pre-NoDo", "Update process improvements"),
				new Info(7, 0, 7389, OperatingSystemName.WindowsPhone7, "Windows Phone 7", "NoDo", "Copy&Paste; Improvements on Marketplace, Wi-Fi, Outlook, FB, Camera, Audio, ..."),
                new Info(7, 0, 7390, OperatingSystemName.WindowsPhone7, "Windows Phone 7", "NoDo", "Copy&Paste; Improvements on Marketplace, Wi-Fi, Outlook, FB, Camera, Audio, ..."),
                new Info(7, 0, 7392, OperatingSystemName.WindowsPhone7, "Windows Phone 7", "NoDo Security Update", "Fix for fraudulent third-party digital certificates"),
				new Info(7, 0, 7403, OperatingSystemName.WindowsPhone7, "Windows Phone 7", "Pre-Mango", "-")
			};
		}

		private static Info[] GetWindowsPhone75InformationArray()
		{
			return new[]
			{
				new Info(7, 10, 7720, OperatingSystemName.WindowsPhone75, "Windows Phone 7.5", "Mango", "Hundreds of new and improved features"),
				new Info(7, 10, 7740, OperatingSystemName.PostWindowsPhone75, "Post Windows Phone 7.5", "Post-Mango", "E-mail and Voicemail fixes")
			};
		}

		private static Info[] GetWindowsPhone75RefreshInformationArray()
		{
			// These entries share major.minor 7.10 with the previous table and differ only by
			// build, which is why GetInfo compares Build for every entry that is not a wildcard.
			return new[]
			{
				new Info(7, 10, 8107, OperatingSystemName.WindowsPhone75Refresh, "Windows Phone 7.5 Refresh", "Consumer Refresh", "On-screen keyboard fix, GMail sync fix, Security fix, Voicemail fix"),
				new Info(7, 10, 8112, OperatingSystemName.WindowsPhone75Refresh, "Windows Phone 7.5 Refresh", "Consumer Refresh 2 (CR2)", "Preparation for the Tango update"),
				new Info(7, 10, 8773, OperatingSystemName.WindowsPhone75Refresh, "Windows Phone 7.5 Refresh", "Tango MCR3", "New messaging features, SIM-card features, Many quality improvements")
			};
		}

		private Info GetInfo()
		{
			// The ArrayList holds the structs boxed, and the foreach below unboxes each one back
			// to Info. Tables are added oldest family first, and the loop returns the first match,
			// so a wildcard entry with the same major.minor placed earlier would hide any later
			// build-specific entries.
			var infos = new ArrayList();
			infos.AddRange(GetWindowsCe1xInformationArray());
			infos.AddRange(GetWindowsCe2xInformationArray());
			infos.AddRange(GetWindowsCe3xInformationArray());
			infos.AddRange(GetWindowsCe4xInformationArray());
			infos.AddRange(GetWindowsCe5xInformationArray());
			infos.AddRange(GetWindowsPhone7InformationArray());
			infos.AddRange(GetWindowsPhone75InformationArray());
			infos.AddRange(GetWindowsPhone75RefreshInformationArray());

            foreach (Info information in infos)
			{
				// A Core made with Core(major, minor), or with build -1, has _version.Build of -1.
				// That value never equals a real build, so only wildcard entries can match it; for
				// example Core(7, 10) falls through to the default.
				if (information.Build == -1)
				{
					if (_version.Major == information.Major && _version.Minor == information.Minor)
					{
						return information;
					}
				}
				else if (_version.Major == information.Major && _version.Minor == information.Minor && _version.Build == information.Build)
				{
					return information;
				}
			}

			// Return a default
			return new Info(_version.Major, _version.Minor, OperatingSystemName.Unknown, "Unknown", "Unknown");
		}
	}
}
