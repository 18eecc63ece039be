using System;
using System.IO;
using Zentevo.Text;
using System.Text;
using System.Globalization;
using System.Windows.Forms;
using Zentevo.WindowsCE.Runtime;
using System.Runtime.InteropServices;

namespace Zentevo.WindowsCE
{
	/// <summary>
	/// Reads the hardware device ID, or falls back to a per-device file written once and reused
	/// afterwards.
	/// </summary>
	public class DeviceId
	{
		static string _deviceIdFileName;
		/// <summary>
		/// When set to false, RefreshId reads only the hardware ID, with no file fallback, so any
		/// failure reaches the caller.
		/// </summary>
		static bool _enableWorkaround = true;

		string _presetId;
		string _platformId;
		DeviceIdMode _information = DeviceIdMode.Unknown;

		public DeviceId()
		{
			_presetId = string.Empty;
			_platformId = string.Empty;
		}

		enum DeviceIdPart
		{
			Both,
			Preset,
			Platform
		}

		#region Properties

		public static bool EnableWorkaround
		{
			get
			{
				return _enableWorkaround;
			}
			set
			{
				_enableWorkaround = value;
			}
		}

		/// <summary>
		/// An explicit name wins over the defaults. Otherwise the first existing folder among
		/// \Storage\windows, \Windows and the root decides the default path.
		/// </summary>
		public static string DeviceIdFileName
		{
			get
			{
				if (_deviceIdFileName != null)
				{
					return _deviceIdFileName;
				}

				if (Directory.Exists(@"\Storage\windows"))
				{
					return @"\Storage\windows\hfrmdevid.dat";
				}
				
				if (Directory.Exists(@"\Windows"))
				{
					return @"\Windows\hfrmdevid.dat";
				}
				
				return @"\hfrmdevid.dat";
			}
			set
			{
				_deviceIdFileName = value;
			}
		}

		/// <summary>
		/// Gets the IDs (<see cref="GetPresetId"/>, <see cref="GetPlatformId"/>) automatically if they are not yet set.
		/// </summary>
		/// <value>A <see cref="DeviceIdMode"/> value that is either <see cref="DeviceIdMode.Ok"/>, <see cref="DeviceIdMode.Exchanged"/>,
		/// <see cref="DeviceIdMode.FromFile"/> or <see cref="DeviceIdMode.Unknown"/>.</value>
		public DeviceIdMode Information
		{
			get
			{
				RefreshId();
				return _information;
			}
		}

		/// <summary>
		/// True only when both parts are non-empty, so a half-filled ID is fetched again on the
		/// next access.
		/// </summary>
		bool HasId
		{
			get
			{
				return !StringUtility.IsNullOrEmpty(_presetId) && !StringUtility.IsNullOrEmpty(_platformId);
			}
		}

		#endregion

		#region Accessors

		/// <summary>
		/// Gets the preset ID (20 numbers).
		/// </summary>
		/// <returns>The preset ID as <see cref="string"/>.</returns>
		public string GetPresetId()
		{
			RefreshId();
			return _presetId;
		}

		/// <summary>
		/// Gets the platform ID (12 numbers).
		/// </summary>
		/// <returns>The platform ID as <see cref="string"/>.</returns>
		public string GetPlatformId()
		{
			RefreshId();
			return _platformId;
		}

		/// <summary>
		/// Gets the ID (32 numbers).
		/// </summary>
		/// <returns>The ID as <see cref="string"/>.</returns>
		public string GetId()
		{
			RefreshId();
			return _presetId + " " + _platformId;
		}

		#endregion

		#region Display

		/// <summary>
		/// Displays the complete device ID (preset and platform ID) in a message box.
		/// </summary>
		public void DisplayId()
		{
			DisplayId(DeviceIdPart.Both);
		}

		/// <summary>
		/// Displays the preset device ID in a message box.
		/// </summary>
		public void DisplayPresetId()
		{
			DisplayId(DeviceIdPart.Preset);
		}

		/// <summary>
		/// Displays the platform device ID in a message box.
		/// </summary>
		public void DisplayPlatformId()
		{
			DisplayId(DeviceIdPart.Platform);
		}

		void DisplayId(DeviceIdPart part)
		{
			try
			{
				string message;
				if (part == DeviceIdPart.Both)
				{
					message = GetId();
				}
				else if (part == DeviceIdPart.Preset)
				{
					message = GetPresetId();
				}
				else if (part == DeviceIdPart.Platform)
				{
					message = GetPlatformId();
				}
				else
				{
					throw new NotSupportedException("Unknown device ID part");
				}
				MessageBox.Show(message, "Device ID", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
			}
			catch (NotSupportedException exception)
			{
				MessageBox.Show(exception.Message, "Device ID", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
			}
		}

		#endregion

		#region General

		/// <summary>
		/// Fills the ID once. Once HasId is true, later calls return the cached values, and
		/// Information keeps its last value.
		/// </summary>
		void RefreshId()
		{
			if (HasId)
			{
				return;
			}

			if (!_enableWorkaround)
			{
				GetDeviceId();
				return;
			}

			// An existing file takes priority over the hardware, so once a fallback file exists,
			// the hardware ID is never read again.
			if (File.Exists(DeviceIdFileName))
			{
				// It exists, lets try and return results from file
				GetDeviceIdFromFile();
			}
			else
			{
				// It doesn't exist, lets try and retieve the proper result before returning a value from a faked file
				try
				{
					// Only these three exception types lead to the file fallback; any other error
					// propagates to the caller.
					GetDeviceId();
				}
				catch (InvalidOperationException)
				{
					GetDeviceIdFromFile();
				}
				catch (NotSupportedException)
				{
					GetDeviceIdFromFile();
				}
				catch (DllNotFoundException)
				{
					GetDeviceIdFromFile();
				}
			}
		}

		void GetDeviceId()
		{
			// The first four bytes of the buffer hold its own size, which the IOCTL reads before
			// filling it.
			byte[] outBuffer = new byte[100];

			int bufferSize = outBuffer.Length;

			BitConverter.GetBytes(bufferSize).CopyTo(outBuffer, 0);

			int outputSize = 0;

			bool finished = false;

			while (!finished)
			{
				bool result = NativeMethods.KernelIoControl(NativeMethods.KernelIoControlCode.HalGetDeviceId, IntPtr.Zero, 0, outBuffer, bufferSize, ref outputSize);

				var errorCode = (NativeMethods.Win32Error)Marshal.GetLastWin32Error();

				if (!result)
				{
					switch (errorCode)
					{
						case NativeMethods.Win32Error.NotSupported:
						{
							throw new NotSupportedException("IOCTL_HAL_GET_DEVICEID is not supported on this device");
						}

						case NativeMethods.Win32Error.InsufficientBuffer:
						{
							// On an insufficient buffer, the driver writes the size it needs into
							// the first four bytes, and the loop retries with a buffer of that
							// size.
							bufferSize = BitConverter.ToInt32(outBuffer, 0);
							outBuffer = new byte[bufferSize];
							BitConverter.GetBytes(bufferSize).CopyTo(outBuffer, 0);
							break;
						}

						default:
						{
							throw new InvalidOperationException("Win32 error: " + (int)errorCode);
						}

					}
				}
				else
				{
					// A call that succeeds but returns no bytes counts as a failure.
					if (outputSize > 0)
					{
						finished = true;
					}
					else
					{
						throw new InvalidOperationException("NativeMethods.KernelIoControl() failed: " + (int)errorCode);
					}
				}
			}

			// The header after the size word gives the offset and length of each ID part, as four
			// Int32 values at bytes 4, 8, 12 and 16.
			int presetStartOffset = BitConverter.ToInt32(outBuffer, 4);
			int presetSize = BitConverter.ToInt32(outBuffer, 8);
			int platformStartOffset = BitConverter.ToInt32(outBuffer, 12);
			int platformSize = BitConverter.ToInt32(outBuffer, 16);

			StringBuilder presetIdBuilder = new StringBuilder();
			StringBuilder platformIdBuilder = new StringBuilder();

			for (int i = presetStartOffset; i < presetStartOffset + presetSize; i++)
			{
				// Each byte becomes two lowercase hex digits separated by spaces, for example
				// bytes 0x4C and 0x00 become "4c 00".
				presetIdBuilder.Append(outBuffer[i].ToString("x2", CultureInfo.InvariantCulture));
				presetIdBuilder.Append(' ');
			}

			for (int i = platformStartOffset; i < platformStartOffset + platformSize; i++)
			{
				platformIdBuilder.Append(outBuffer[i].ToString("x2", CultureInfo.InvariantCulture));
				platformIdBuilder.Append(' ');
			}

			_presetId = presetIdBuilder.ToString().TrimEnd(' ');
			_platformId = platformIdBuilder.ToString().TrimEnd(' ');

			AdjustDeviceIdAndSetInformation();
		}

		void AdjustDeviceIdAndSetInformation()
		{
			// Some devices return the IDs in the wrong order, so they are exchanged when the lengths indicate it
			string presetIdWithoutSpacesAndHyphens = _presetId.Replace(" ", string.Empty).Replace("-", string.Empty);
			string platformIdWithoutSpacesAndHyphens = _platformId.Replace(" ", string.Empty).Replace("-", string.Empty);

			// A 10-byte preset gives 20 hex digits and a 6-byte platform part gives 12, which is
			// the expected layout.
			if (presetIdWithoutSpacesAndHyphens.Length == 20 && platformIdWithoutSpacesAndHyphens.Length == 12)
			{
				_information = DeviceIdMode.Ok;
			}
			else if (presetIdWithoutSpacesAndHyphens.Length == 12 && platformIdWithoutSpacesAndHyphens.Length == 20)
			{
				string temporaryValue = _presetId;
				_presetId = _platformId;
				_platformId = temporaryValue;

				_information = DeviceIdMode.Exchanged;
			}
			else
			{
				_information = DeviceIdMode.Unknown;
			}
		}

		void GetDeviceIdFromFile()
		{
			// Create the faked file for future references
			if (!File.Exists(DeviceIdFileName))
			{
				// File contents come from the current time. The file is created only when it is
				// missing; it is never rewritten.
				var time = DateTime.Now;

				byte second = (byte)time.Second;
				byte hour = (byte)time.Hour;
				byte day = (byte)time.Day;

				byte[] dataStart = { 0x4C, 0x00, second, (byte)(second * 2), 0xF0, (byte)(day * 3), (byte)(second * 3), (byte)(second + hour), hour, (byte)(9 * hour) };
				byte[] dataEnd = { 0x00, 0x00, (byte)(7 * hour), 0xEF, (byte)(day * 5), (byte)(second * 3) };

				// CreateNew throws if the file appears between the existence check and this line.
				var file = new FileStream(DeviceIdFileName, FileMode.CreateNew, FileAccess.Write, FileShare.None);
				file.Write(dataStart, 0, dataStart.Length);
				file.Write(dataEnd, 0, dataEnd.Length);
				file.Close();

				var fi = new System.IO.FileInfo(DeviceIdFileName);
				fi.Attributes |= System.IO.FileAttributes.Hidden;
			}

			// Read and return
			bool invalid = false;
			var fs = new FileStream(DeviceIdFileName, FileMode.Open, FileAccess.Read, FileShare.None);

			var serializedStart = new byte[10];
			var serializedEnd = new byte[6];

			// A rejected file sets invalid, which leads to the exception below.
			if (fs.Length != 16) // Is the file corrupt?
			{
				invalid = true;
			}
			else
			{
				fs.Read(serializedStart, 0, serializedStart.Length);
				fs.Read(serializedEnd, 0, serializedEnd.Length);

				// Only the fixed marker bytes are checked; the time-derived bytes can hold any
				// value.
				if (serializedStart[0] != 0x4C || serializedStart[1] != 0x00 || serializedStart[4] != 0xF0 || serializedEnd[0] != 0x00 || serializedEnd[1] != 0x00 || serializedEnd[3] != 0xEF)
				{
					invalid = true;
				}
				else
				{
					_presetId = string.Empty;
					foreach (byte segment in serializedStart)
					{
						_presetId = _presetId + segment.ToString("x2", CultureInfo.InvariantCulture) + " ";
					}
					_presetId = _presetId.Trim(' ');

					_platformId = string.Empty;
					foreach (byte segment in serializedEnd)
					{
						_platformId = _platformId + segment.ToString("x2", CultureInfo.InvariantCulture) + " ";
					}
					_platformId = _platformId.Trim(' ');
				}
			}

			fs.Close();

			if (invalid)
			{
				// A wrong length or a marker mismatch throws InvalidOperationException. RefreshId
				// does not catch this exception when it calls this method directly.
				throw new InvalidOperationException("Invalid device ID");
			}
			_information = DeviceIdMode.FromFile;
		}

		#endregion
	}
}
