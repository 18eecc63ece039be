/*
 * Tests DeviceId, which reports the device identifier as a preset half and a platform half. When
 * the device has no identifier and the workaround is on, it falls back to a 16-byte file, and it
 * refuses that file when it is corrupt. The simulated identifier is given as two hex halves joined
 * by a colon. DeviceTest points the fallback file into each test's own folder, so a file written
 * by one test never reaches the next.
 */
using System;
using System.IO;
using Xunit;
using Zentevo.WindowsCE;

namespace Zentevo.Tests
{
	public class DeviceIdTests : DeviceTest
	{
		/// <summary>
		/// The same text serves as both halves. The rows that use it pass null as their expected
		/// values, and the test compares with this text spaced out instead.
		/// </summary>
		const string LongPreset = "000102030405060708090a0b0c0d0e0f101112131415161718191a1b1c1d1e1f202122232425262728292a2b2c2d2e2f303132333435363738393a3b";

		/// <summary>
		/// In the second row the halves come in swapped order: the test expects them put back, with
		/// the mode Exchanged. The last two rows keep their order and expect Unknown.
		/// </summary>
		[Theory]
		[InlineData("00112233445566778899:aabbccddeeff", DeviceIdMode.Ok, "00 11 22 33 44 55 66 77 88 99", "aa bb cc dd ee ff")]
		[InlineData("aabbccddeeff:00112233445566778899", DeviceIdMode.Exchanged, "00 11 22 33 44 55 66 77 88 99", "aa bb cc dd ee ff")]
		[InlineData("0011:223344", DeviceIdMode.Unknown, "00 11", "22 33 44")]
		[InlineData(LongPreset + ":" + LongPreset, DeviceIdMode.Unknown, null, null)]
		public void ReadsTheDeviceId(string deviceId, DeviceIdMode mode, string preset, string platform)
		{
			DeviceIdentifier(deviceId);
			// a 124-byte ID: past the first 100-byte buffer, so it is read again into a grown one
			string longId = BitConverter.ToString(Hex(LongPreset)).Replace('-', ' ').ToLowerInvariant();
			var id = new DeviceId();

			Assert.Equal(preset ?? longId, id.GetPresetId());
			Assert.Equal(platform ?? longId, id.GetPlatformId());
			Assert.Equal((preset ?? longId) + " " + (platform ?? longId), id.GetId());
			Assert.Equal(mode, id.Information);
			// No fallback file may appear while the device itself supplies an ID.
			Assert.False(File.Exists(DeviceId.DeviceIdFileName));
		}

		[Fact]
		public void FallsBackToAFileWrittenOnceAndReadBack()
		{
			var first = new DeviceId();
			string preset = first.GetPresetId();

			Assert.Equal(DeviceIdMode.FromFile, first.Information);
			// The preset half expects fixed bytes 4c 00 at the start and f0 in fifth place. The
			// platform half expects 00 00 and ef in fourth place. The other bytes vary, and the
			// two halves together fill the 16-byte file.
			Assert.Matches("^4c 00 [0-9a-f]{2} [0-9a-f]{2} f0( [0-9a-f]{2}){5}$", preset);
			Assert.Matches("^00 00 [0-9a-f]{2} ef [0-9a-f]{2} [0-9a-f]{2}$", first.GetPlatformId());
			Assert.Equal(16, new FileInfo(DeviceId.DeviceIdFileName).Length);

			// once the file is there it wins, even over a device that now has an ID
			DeviceIdentifier("00112233445566778899:aabbccddeeff");
			var second = new DeviceId();
			Assert.Equal(preset, second.GetPresetId());
			Assert.Equal(first.GetPlatformId(), second.GetPlatformId());
			Assert.Equal(DeviceIdMode.FromFile, second.Information);
		}

		/// <summary>
		/// The first file is 15 bytes, one short of 16. The second has f1 where f0 belongs and the
		/// third has ee where ef belongs, so each breaks a marker byte that a written file carries.
		/// </summary>
		[Theory]
		[InlineData("4c000102f0050607080900000aef0b")]
		[InlineData("4c000102f1050607080900000aef0b0c")]
		[InlineData("4c000102f0050607080900000aee0b0c")]
		public void RefusesACorruptFile(string content)
		{
			File.WriteAllBytes(DeviceId.DeviceIdFileName, Hex(content));

			var refusal = Assert.Throws<InvalidOperationException>(() => new DeviceId().GetPresetId());
			Assert.Equal("Invalid device ID", refusal.Message);
		}

		[Fact]
		public void WithoutTheWorkaroundTheFailureReachesTheCaller()
		{
			DeviceId.EnableWorkaround = false;

			// With the workaround off and no simulated ID, the device call's failure propagates
			// unchanged, and no file may be created.
			var failure = Assert.Throws<NotSupportedException>(() => new DeviceId().GetPlatformId());
			Assert.Equal("IOCTL_HAL_GET_DEVICEID is not supported on this device", failure.Message);
			Assert.False(File.Exists(DeviceId.DeviceIdFileName));
		}

		[Fact]
		public void DisplaysTheIdInABox()
		{
			DeviceIdentifier("00112233445566778899:aabbccddeeff");
			var id = new DeviceId();

			Assert.Equal(new[] { "Device ID: 00 11 22 33 44 55 66 77 88 99 aa bb cc dd ee ff", "Device ID: 00 11 22 33 44 55 66 77 88 99", "Device ID: aa bb cc dd ee ff" },
				Modals(() => { id.DisplayId(); id.DisplayPresetId(); id.DisplayPlatformId(); }));

			// With the workaround off and the ID cleared, the box must show the error text in
			// place of an ID.
			DeviceId.EnableWorkaround = false;
			DeviceIdentifier(null);
			Assert.Equal(new[] { "Device ID: IOCTL_HAL_GET_DEVICEID is not supported on this device" }, Modals(() => new DeviceId().DisplayId()));
		}

		/// <summary>
		/// Turns hex into bytes, two digits per byte; an odd trailing digit is dropped.
		/// </summary>
		static byte[] Hex(string text)
		{
			var bytes = new byte[text.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] = Convert.ToByte(text.Substring(2 * i, 2), 16);
			}
			return bytes;
		}
	}
}
