/*
 * Checks Core's version tables and its platform and display answers against fixed expectations.
 * Each test builds Core from given version numbers or reads its static properties. DeviceTest's
 * constructor first resets the simulated device through environment variables, and single tests
 * then set the platform or colour depth through the same variables. xUnit makes a fresh class
 * instance for every test, so each one starts with no platform, no device ID and no colour depth
 * set.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zentevo.WindowsCE;

namespace Zentevo.Tests
{
	public class CoreTests : DeviceTest
	{
		/// <summary>
		/// The last two rows expect Unknown as system, name and codename, with a null description:
		/// one is a 7.0 build that has no entry, the other is version 6.0. Only the Windows Phone
		/// row has a description.
		/// </summary>
		[Theory]
		[InlineData(4, 20, -1, OperatingSystemName.WindowsMobile2003OrWindowsCE42, "Windows Mobile 2003 / Windows CE 4.2", "McKendric, Ozone", null)]
		[InlineData(5, 2, 1234, OperatingSystemName.MicrosoftWindowsMobile6, "Microsoft Windows Mobile 6.0", "Crossbow", null)]
		[InlineData(7, 0, 7392, OperatingSystemName.WindowsPhone7, "Windows Phone 7", "NoDo Security Update", "Fix for fraudulent third-party digital certificates")]
		[InlineData(7, 0, 9999, OperatingSystemName.Unknown, "Unknown", "Unknown", null)]
		[InlineData(6, 0, -1, OperatingSystemName.Unknown, "Unknown", "Unknown", null)]
		public void LooksUpTheOperatingSystem(int major, int minor, int build, OperatingSystemName system, string name, string codename, string description)
		{
			var core = new Core(major, minor, build);

			Assert.Equal(system, core.OperatingSystem);
			Assert.Equal(name, core.Name);
			Assert.Equal(codename, core.Codename);
			Assert.Equal(description, core.Description);
		}

		[Fact]
		public void EachTableRowAnswersItsOwnVersion()
		{
			// Each row is a major and minor version. The expected enum values below run 1 to 13 in
			// row order, except that 4.2 and 4.20 both give 9, and so they share a codename too.
			int[,] versions = { { 1, 0 }, { 2, 0 }, { 2, 1 }, { 2, 11 }, { 2, 12 }, { 3, 0 }, { 4, 0 }, { 4, 1 }, { 4, 2 }, { 4, 20 }, { 4, 21 }, { 5, 0 }, { 5, 1 }, { 5, 2 } };
			// Core gets only major and minor here, and the enum is cast to int so the sequence
			// compares with plain numbers.
			var systems = Enumerable.Range(0, versions.GetLength(0)).Select(row => (int)new Core(versions[row, 0], versions[row, 1]).OperatingSystem);
			Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 9, 10, 11, 12, 13 }, systems);
			var codenames = Enumerable.Range(0, versions.GetLength(0)).Select(row => new Core(versions[row, 0], versions[row, 1]).Codename);
			Assert.Equal(new[] { "Pegasus, Alder", "Mercury, Apollo", "Birch, Gryphon", "Wyvern, Jupiter, Orion, Hermes, Goldeneye", "Unknown", "Cedar, Galileo, Rapier, Merlin, Stinger",
				"Talisker", "Jameson", "McKendric, Ozone", "McKendric, Ozone", "Ozone Update", "Macallan", "Magneto", "Crossbow" }, codenames);

			// Windows Phone builds are told apart by build number. Builds from 7720 on are paired
			// with minor version 10 and earlier ones with 0. Builds 7389 and 7390 both expect
			// NoDo.
			int[] builds = { 6414, 7004, 7008, 7389, 7390, 7392, 7403, 7720, 7740, 8107, 8112, 8773 };
			Assert.Equal(new[] { "Photon", "Photon", "Pre-NoDo", "NoDo", "NoDo", "NoDo Security Update", "Pre-Mango", "Mango", "Post-Mango", "Consumer Refresh", "Consumer Refresh 2 (CR2)", "Tango MCR3" },
				builds.Select(build => new Core(7, build < 7720 ? 0 : 10, build).Codename));

			// Three of these releases expect no known date at all, and two 3.7 builds expect ',
			// Unknown' after their year.
			string[] releases = { "1.0.2268.0", "1.0.3111.0", "1.0.3316.0", "1.0.4292.0", "2.0.5238.0", "2.0.6129.0", "2.0.7045.0", "3.5.7066.0", "3.5.7121.0", "3.5.7283.0", "3.7.8345.0", "3.7.10179.0", "3.7.10218.0", "3.7.11140.0" };
			Assert.Equal(new[] { "Late 2002", "Unknown", "Unknown", "January 2005", "October 2005", "June 2006", "March 2007", "May 2007", "Unknown", "November 19, 2007", "2009, Unknown", "2010", "2011, Unknown", "2011" },
				releases.Select(Core.GetCompactFrameworkReleaseDate));
			// Joining with '|' lets one assertion show the whole label list. All four 3.7 builds
			// share the plain '3.7' label.
			Assert.Equal("1.0 RTM|1.0 SP1|1.0 SP2|1.0 SP3|2.0 RTM|2.0 SP1|2.0 SP2|3.5 Beta 1|3.5 Beta 2|3.5 RTM|3.7|3.7|3.7|3.7",
				string.Join("|", releases.Select(Core.GetCompactFrameworkReleaseInformation)));
		}

		/// <summary>
		/// A version without its fourth part is not matched: the label falls back to the version
		/// text itself and the date to Unknown.
		/// </summary>
		[Theory]
		[InlineData("3.5.7283.0", "3.5 RTM", "November 19, 2007")]
		[InlineData("3.5.7283", "3.5.7283", "Unknown")]
		public void LabelsCompactFrameworkReleases(string version, string label, string date)
		{
			Assert.Equal(label, Core.GetCompactFrameworkReleaseInformation(version));
			Assert.Equal(date, Core.GetCompactFrameworkReleaseDate(version));
		}

		/// <summary>
		/// The lowercase 'pocketpc' row expects the name to match without regard to case. 'CEPC
		/// Platform' maps to WindowsCENet. An unlisted or absent name gives Unknown, and
		/// PlatformName then reads 'Unknown'.
		/// </summary>
		[Theory]
		[InlineData("CEPC Platform", PlatformType.WindowsCENet)]
		[InlineData("pocketpc", PlatformType.PocketPC)]
		[InlineData("SmartPhone", PlatformType.SmartPhone)]
		[InlineData("WindowsPhone", PlatformType.WindowsPhone)]
		[InlineData("Tablet", PlatformType.Unknown)]
		[InlineData(null, PlatformType.Unknown)]
		public void NamesThePlatformAndChecksIt(string platform, PlatformType type)
		{
			Platform(platform);

			Assert.Equal(platform ?? "Unknown", Core.PlatformName);
			Assert.Equal(type, Core.Platform);
			// A list that holds the current type must pass. For the Tablet and null rows that type
			// is Unknown itself.
			Core.PlatformCheck(new[] { PlatformType.Unknown, type });
			// type + 1 always differs from the current type, so the check must throw the platform
			// refusal.
			Exception refusal = Assert.Throws<InvalidProgramException>(() => Core.PlatformCheck(new[] { type + 1 }));
			Assert.Equal("Application was not built for this platform.", refusal.Message);
		}

		[Fact]
		public void DescribesTheDisplay()
		{
			// The expected text is width x height of the real primary screen, marked Landscape
			// only when it is wider than tall, so a square screen counts as Portrait.
			var screen = Screen.PrimaryScreen.Bounds;
			Assert.Equal(screen.Width + "x" + screen.Height + (screen.Width > screen.Height ? " (Landscape)" : " (Portrait)"), Core.DisplayInformation);

			// With no depth set the count is 65536, which is 2 to the 16th. Depths of 8 and 32
			// bits then give 2^8 = 256 and 2^32 = 4294967296, a value beyond int's range.
			Assert.Equal(65536, Core.DisplayColors);
			Environment.SetEnvironmentVariable("COREDLL_BITSPIXEL", "8");
			Assert.Equal(256, Core.DisplayColors);
			Environment.SetEnvironmentVariable("COREDLL_BITSPIXEL", "32");
			Assert.Equal(4294967296, Core.DisplayColors);
		}
	}
}
