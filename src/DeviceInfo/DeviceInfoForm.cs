/*
 * Main window that checks the platform, builds its controls and fills in the runtime, OS and
 * device-ID labels. It then passes the final label texts and ID mode to Commons, and every menu
 * handler forwards to it. The _initialized flag stays false until the constructor finishes, so
 * OnResize skips layout while the controls are still being set up.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zentevo.WindowsCE;

namespace Zentevo.DeviceInfo
{
	public class DeviceInfoForm : Form
	{
		private readonly Commons _commons;
		private bool _initialized;
		private Label VersionLabel;
		private Label VersionText;
		private Label OperatingSystemVersionLabel;
		private Label OperatingSystemVersionText;
		private Label VersionInfoLabel;
		private Label PlatformIdLabel;
		private Label PresetIdLabel;
		private Label PresetIdText;
		private Label DeviceIdInfoLabel;
		private Label PlatformIdText;
		private MainMenu MainMenu;
		private MenuItem DeviceInfoMenuItem;
		private MenuItem CopyToClipboardMenuItem;
		private MenuItem ImportRegistryFileMenuItem;
		private MenuItem Separator1MenuItem;
		private MenuItem AboutMenuItem;
		private MenuItem LanguageMenuItem;
		private MenuItem CloseMenuItem;

		public DeviceInfoForm()
		{
			PlatformCheck();
			InitializeComponent();

			// Stays Unknown if DeviceId throws, and Commons maps that to red.
			DeviceIdMode deviceIdInformation = DeviceIdMode.Unknown;
			VersionText.Text = Environment.Version + Commons.GetCompactFrameworkReleaseInfo();
			OperatingSystemVersionText.Text = Environment.OSVersion.ToString();
			try
			{
				DeviceId deviceId = new DeviceId();
				PresetIdText.Text = deviceId.GetPresetId();
				PlatformIdText.Text = deviceId.GetPlatformId();
				deviceIdInformation = deviceId.Information;
			}
			catch
			{
				// Any failure while reading either ID replaces both values, so the two labels are
				// never left half filled.
				PresetIdText.Text = PlatformIdText.Text = "Not supported.";
				PresetIdText.ForeColor = PlatformIdText.ForeColor = Color.Red;
			}
			// Built after the try/catch, so Commons receives either the real IDs or the "Not
			// supported." text.
			_commons = new Commons(VersionText.Text, OperatingSystemVersionText.Text
				, PresetIdText.Text, PlatformIdText.Text, deviceIdInformation);
			// Must come after _commons is assigned, because it reads from it. It also overrides
			// the red set in the catch with the colour for the mode.
			SetDeviceIdColor();
			_initialized = true;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			if (!_initialized) return;

			// A new instance on each resize re-measures whether a scroll bar is needed at the
			// current height; 8 is the border in pixels.
			ControlUtility util = new ControlUtility(this, 8);

			util.AdjustLabel(VersionInfoLabel);
			util.AdjustLabel(VersionLabel, VersionText);
			util.AdjustLabel(OperatingSystemVersionLabel, OperatingSystemVersionText);
			util.AdjustLabel(DeviceIdInfoLabel);
			util.AdjustLabel(PlatformIdLabel);
			// Both ID values use the single-label overload because each sits on its own row below
			// its caption and spans the full width.
			util.AdjustLabel(PlatformIdText);
			util.AdjustLabel(PresetIdLabel);
			util.AdjustLabel(PresetIdText);
		}

		private static void Main() 
		{
			Application.Run(new DeviceInfoForm());	
		}

		private static void PlatformCheck()
		{
			Core.PlatformCheck(new PlatformType[] { PlatformType.PocketPC, PlatformType.WindowsCENet });
		}

		private void InitializeComponent()
		{
			this.VersionText = new Label();
			this.OperatingSystemVersionText = new Label();
			this.VersionInfoLabel = new Label();
			this.PlatformIdLabel = new Label();
			this.PresetIdLabel = new Label();
			this.PresetIdText = new Label();
			this.DeviceIdInfoLabel = new Label();
			this.PlatformIdText = new Label();
			this.MainMenu = new MainMenu();
			this.DeviceInfoMenuItem = new MenuItem();
			this.CopyToClipboardMenuItem = new MenuItem();
			this.ImportRegistryFileMenuItem = new MenuItem();
			this.LanguageMenuItem = new MenuItem();
			this.Separator1MenuItem = new MenuItem();
			this.CloseMenuItem = new MenuItem();
			this.AboutMenuItem = new MenuItem();
			this.VersionLabel = new Label();
			this.OperatingSystemVersionLabel = new Label();
			// 
			// VersionText
			// 
			this.VersionText.Location = new System.Drawing.Point(45, 32);
			this.VersionText.Size = new System.Drawing.Size(187, 20);
			this.VersionText.Text = "-";
			// 
			// OperatingSystemVersionText
			// 
			this.OperatingSystemVersionText.Location = new System.Drawing.Point(45, 56);
			this.OperatingSystemVersionText.Size = new System.Drawing.Size(195, 24);
			this.OperatingSystemVersionText.Text = "-";
			// 
			// VersionInfoLabel
			// 
			this.VersionInfoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic)));
			this.VersionInfoLabel.Location = new System.Drawing.Point(8, 8);
			this.VersionInfoLabel.Size = new System.Drawing.Size(100, 20);
			this.VersionInfoLabel.Text = "Version Info";
			// 
			// PlatformIdLabel
			// 
			this.PlatformIdLabel.Location = new System.Drawing.Point(8, 176);
			this.PlatformIdLabel.Size = new System.Drawing.Size(64, 20);
			this.PlatformIdLabel.Text = "ID 2:";
			// 
			// PresetIdLabel
			// 
			this.PresetIdLabel.Location = new System.Drawing.Point(8, 112);
			this.PresetIdLabel.Size = new System.Drawing.Size(56, 20);
			this.PresetIdLabel.Text = "ID 1:";
			// 
			// PresetIdText
			// 
			this.PresetIdText.Location = new System.Drawing.Point(8, 136);
			this.PresetIdText.Size = new System.Drawing.Size(224, 26);
			this.PresetIdText.Text = "-";
			// 
			// DeviceIdInfoLabel
			// 
			this.DeviceIdInfoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic)));
			this.DeviceIdInfoLabel.Location = new System.Drawing.Point(8, 88);
			this.DeviceIdInfoLabel.Size = new System.Drawing.Size(100, 20);
			this.DeviceIdInfoLabel.Text = "Device Info";
			// 
			// PlatformIdText
			// 
			this.PlatformIdText.Location = new System.Drawing.Point(8, 200);
			this.PlatformIdText.Size = new System.Drawing.Size(224, 60);
			this.PlatformIdText.Text = "-";
			// 
			// MainMenu
			// 
			this.MainMenu.MenuItems.Add(this.DeviceInfoMenuItem);
			this.MainMenu.MenuItems.Add(this.AboutMenuItem);
			// 
			// DeviceInfoMenuItem
			// 
			this.DeviceInfoMenuItem.MenuItems.Add(this.CopyToClipboardMenuItem);
			this.DeviceInfoMenuItem.MenuItems.Add(this.ImportRegistryFileMenuItem);
			this.DeviceInfoMenuItem.MenuItems.Add(this.LanguageMenuItem);
			this.DeviceInfoMenuItem.MenuItems.Add(this.Separator1MenuItem);
			this.DeviceInfoMenuItem.MenuItems.Add(this.CloseMenuItem);
			this.DeviceInfoMenuItem.Text = "DeviceInfo";
			// 
			// CopyToClipboardMenuItem
			// 
			this.CopyToClipboardMenuItem.Text = "Copy to Clipboard";
			this.CopyToClipboardMenuItem.Click += new EventHandler(this.CopyToClipboardMenuItem_Click);
			// 
			// ImportRegistryFileMenuItem
			// 
			this.ImportRegistryFileMenuItem.Text = "Import .reg ...";
			this.ImportRegistryFileMenuItem.Click += new EventHandler(this.ImportRegistryFileMenuItem_Click);
			// 
			// LanguageMenuItem
			// 
			this.LanguageMenuItem.Text = "Language ...";
			this.LanguageMenuItem.Click += new EventHandler(this.LanguageMenuItem_Click);
			// 
			// Separator1MenuItem
			// 
			this.Separator1MenuItem.Text = "-";
			// 
			// CloseMenuItem
			// 
			this.CloseMenuItem.Text = "Close";
			this.CloseMenuItem.Click += new EventHandler(this.CloseMenuItem_Click);
			// 
			// AboutMenuItem
			// 
			this.AboutMenuItem.Text = "&About";
			this.AboutMenuItem.Click += new EventHandler(this.AboutMenuItem_Click);
			// 
			// VersionLabel
			// 
			this.VersionLabel.Location = new System.Drawing.Point(8, 32);
			this.VersionLabel.Size = new System.Drawing.Size(28, 20);
			this.VersionLabel.Text = "CLR:";
			// 
			// OperatingSystemVersionLabel
			// 
			this.OperatingSystemVersionLabel.Location = new System.Drawing.Point(8, 56);
			this.OperatingSystemVersionLabel.Size = new System.Drawing.Size(28, 20);
			this.OperatingSystemVersionLabel.Text = "OS:";
			// 
			// DeviceInfoForm
			// 
			this.ClientSize = new System.Drawing.Size(242, 303);
			this.Controls.Add(this.OperatingSystemVersionLabel);
			this.Controls.Add(this.VersionLabel);
			this.Controls.Add(this.VersionInfoLabel);
			this.Controls.Add(this.VersionText);
			this.Controls.Add(this.OperatingSystemVersionText);
			this.Controls.Add(this.PlatformIdLabel);
			this.Controls.Add(this.PresetIdLabel);
			this.Controls.Add(this.PresetIdText);
			this.Controls.Add(this.DeviceIdInfoLabel);
			this.Controls.Add(this.PlatformIdText);
			this.Menu = this.MainMenu;
			this.Text = "DeviceInfo";
		}

		private void SetDeviceIdColor()
		{
			Color deviceIdColor = _commons.GetDeviceIdColor();

			PresetIdText.ForeColor = deviceIdColor;
			PlatformIdText.ForeColor = deviceIdColor;
		}

		private void CloseMenuItem_Click(object sender, EventArgs e)
		{
			// Clearing the flag makes any resize during shutdown skip the layout.
			_initialized = false;
			Application.Exit();
		}

		private void CopyToClipboardMenuItem_Click(object sender, EventArgs e)
		{
			_commons.CopyToClipboard();
		}

		private void ImportRegistryFileMenuItem_Click(object sender, EventArgs e)
		{
			Commons.ImportRegistryFile();
		}

		private void LanguageMenuItem_Click(object sender, EventArgs e)
		{
			_commons.DisplayResourceLanguage();
		}

		private void AboutMenuItem_Click(object sender, EventArgs e)
		{
			_commons.ShowAboutBox();
		}
	}
}
