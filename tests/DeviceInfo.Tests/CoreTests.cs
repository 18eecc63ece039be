using System;
using System.Windows.Forms;
using Xunit;
using Zentevo.WindowsCE;

namespace Zentevo.Tests
{
	public class CoreTests : DeviceTest
	{
		[Theory]
		[InlineData(4, 20, -1, OperatingSystemName.WindowsMobile2003OrWindowsCE42, "Windows Mobile 2003 / Windows CE 4.2", "McKendric, Ozone", null)]
		[InlineData(5, 2, 1234, OperatingSystemName.MicrosoftWindowsMobile6, "Microsoft Windows Mobile 6.0", "Crossbow", null)]
		[InlineData(7, 10, 7740, OperatingSystemName.PostWindowsPhone75, "Post Windows Phone 7.5", "Post-Mango", "E-mail and Voicemail fixes")]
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

		[Theory]
		[InlineData("3.5.7283.0", "3.5 RTM", "November 19, 2007")]
		[InlineData("1.0.3111.0", "1.0 SP1", "Unknown")]
		[InlineData("3.7.10218.0", "3.7", "2011, Unknown")]
		[InlineData("3.5.7283", "3.5.7283", "Unknown")]
		public void LabelsCompactFrameworkReleases(string version, string label, string date)
		{
			Assert.Equal(label, Core.GetCompactFrameworkReleaseInformation(version));
			Assert.Equal(date, Core.GetCompactFrameworkReleaseDate(version));
		}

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
			Core.PlatformCheck(new[] { PlatformType.Unknown, type });
			Exception refusal = Assert.Throws<InvalidProgramException>(() => Core.PlatformCheck(new[] { type + 1 }));
			Assert.Equal("Application was not built for this platform.", refusal.Message);
		}

		[Fact]
		public void DescribesTheDisplay()
		{
			var screen = Screen.PrimaryScreen.Bounds;
			Assert.Equal(screen.Width + "x" + screen.Height + (screen.Width > screen.Height ? " (Landscape)" : " (Portrait)"), Core.DisplayInformation);

			Assert.Equal(65536, Core.DisplayColors);
			Environment.SetEnvironmentVariable("COREDLL_BITSPIXEL", "8");
			Assert.Equal(256, Core.DisplayColors);
		}
	}
}
