using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zentevo.WindowsCE;
using Zentevo.WindowsCE.Win32;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zentevo.Tests
{
	/// <summary>
	/// Gives each test a fresh device: its own storage folder, no platform, no device ID, and the
	/// ID's fallback file inside that folder.
	/// </summary>
	public abstract class DeviceTest : IDisposable
	{
		protected readonly string Root;

		protected DeviceTest()
		{
			Root = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Root);
			Environment.SetEnvironmentVariable("COREDLL_ROOT", Root);
			Environment.SetEnvironmentVariable("COREDLL_PLATFORM", null);
			Environment.SetEnvironmentVariable("COREDLL_DEVICEID", null);
			Environment.SetEnvironmentVariable("COREDLL_BITSPIXEL", null);
			DeviceId.DeviceIdFileName = Path.Combine(Root, "hfrmdevid.dat");
			DeviceId.EnableWorkaround = true;
		}

		public void Dispose()
		{
			Directory.Delete(Root, true);
		}

		protected static void Platform(string name)
		{
			Environment.SetEnvironmentVariable("COREDLL_PLATFORM", name);
		}

		protected static void DeviceIdentifier(string presetAndPlatform)
		{
			Environment.SetEnvironmentVariable("COREDLL_DEVICEID", presetAndPlatform);
		}

		protected static void StartsOrIsRefused(Func<Form> start, bool starts)
		{
			if (starts)
			{
				start().Dispose();
				return;
			}
			Exception refusal = Assert.Throws<InvalidProgramException>(() => start());
			Assert.Equal("Application was not built for this platform.", refusal.Message);
		}

		/// <summary>
		/// Runs the action; each modal window that it opens is handed to the next handler, or, past
		/// the handlers, closed. Returns the text of each window as "caption: message".
		/// </summary>
		protected static List<string> Modals(Action action, params Action<Form>[] handlers)
		{
			var texts = new List<string>();
			var handled = new List<Form>();
			var timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (!form.Modal || !form.Visible || handled.Contains(form))
					{
						continue;
					}
					handled.Add(form);
					FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
					texts.Add(form.Text + (message != null ? ": " + message.GetValue(form) : string.Empty));
					if (handled.Count <= handlers.Length)
					{
						handlers[handled.Count - 1](form);
					}
					else
					{
						form.Close();
					}
					return;
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}
			return texts;
		}

		protected static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		protected static void Click(object owner, string menuItem)
		{
			Field<MenuItem>(owner, menuItem).PerformClick();
		}

		protected static string ReadString(RegistryHiveKey location, string section, string name)
		{
			string value = null;
			new Registry { Location = location, Section = section }.Transfer(name, ref value, "none");
			return value;
		}

		protected static string[] Items(System.Collections.IEnumerable items)
		{
			return items.Cast<object>().Select(item => item is ListViewItem ? ((ListViewItem)item).Text : item.ToString()).ToArray();
		}

		/// <summary>
		/// Runs the form's message loop as Main does and does the action in it; true when the loop
		/// ended by itself, false when it had to be closed after five seconds.
		/// </summary>
		protected static bool RunUntilClosed(Form form, Action action)
		{
			bool ended = true;
			var start = new Timer { Interval = 100 };
			start.Tick += delegate { start.Stop(); action(); };
			var deadline = new Timer { Interval = 5000 };
			deadline.Tick += delegate { deadline.Stop(); ended = false; form.Close(); };
			start.Start();
			deadline.Start();
			Application.Run(form);
			start.Dispose();
			deadline.Dispose();
			return ended;
		}
	}
}
