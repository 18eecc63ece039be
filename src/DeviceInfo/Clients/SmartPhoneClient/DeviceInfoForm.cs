/*
 * Builds the smartphone main screen: one full-screen list with a two-level soft-key menu, filled
 * with device facts at start-up. The constructor checks the platform, creates the controls, lays
 * them out and swaps the placeholder texts for resource strings. It then has
 * WindowsMobileDeviceInformation write rows through SmartPhoneListStrategy. The Commons object
 * from that pass is kept for the copy and about commands, while importing a registry file needs no
 * instance. A key press in the list or the view command shows the selected row's full text in a
 * message box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zentevo.WindowsCE;
using Zentevo.WindowsMobile.Forms;
using Zentevo.DeviceInfo.Clients.SmartPhoneClient.Properties;
using Zentevo.DeviceInfo.WindowsMobile.Shared;

namespace Zentevo.DeviceInfo.Clients.SmartPhoneClient
{
	public class DeviceInfoForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set true only as the constructor's last step, so OnResize does no layout while the form
		/// is still being built.
		/// </summary>
		readonly bool _initialized;

		private readonly Commons _commons;

		private System.Windows.Forms.MainMenu MainMenu;
		private System.Windows.Forms.MenuItem MenuMenuItem;
		private System.Windows.Forms.MenuItem CopyToClipboardMenuItem;
		private System.Windows.Forms.MenuItem ImportRegistryFileMenuItem;
		private System.Windows.Forms.MenuItem CloseMenuItem;
		private System.Windows.Forms.MenuItem Separator1MenuItem;
		private System.Windows.Forms.ListView MainListView;
		private System.Windows.Forms.ColumnHeader OneAndOnlyColumn;
		private System.Windows.Forms.MenuItem ViewItemMenuItem;
		private System.Windows.Forms.MenuItem AboutMenuItem;

		public DeviceInfoForm()
		{
			PlatformCheck();
			this.InitializeComponent();
			InitializeControls();
			this.Localization();

			WindowsMobileDeviceInformation deviceInformation = new WindowsMobileDeviceInformation(new SmartPhoneListStrategy(MainListView));
			deviceInformation.Populate();

			// Read after Populate, because the Commons object is only created at the end of that
			// call.
			_commons = deviceInformation.Commons;

			this._initialized = true;
		}

		#region override methods: OnResize

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			if (!this._initialized) { return; }
			MainListView.Left = 0;
			// A top of -1 and a height two pixels more than the form push the list's top and
			// bottom edges just past the form.
			MainListView.Top = -1;
			MainListView.Width = this.Width;
			MainListView.Height = this.Height + 2;
		}

		#endregion

		private static void Main()
		{
			Application.Run(new DeviceInfoForm());
		}
		
		private static void PlatformCheck()
		{
			Core.PlatformCheck(new PlatformType[] {PlatformType.SmartPhone});
		}

		private void InitializeComponent()
		{
			this.MainMenu = new System.Windows.Forms.MainMenu();
			this.CloseMenuItem = new MenuItem();
			this.MenuMenuItem = new System.Windows.Forms.MenuItem();
			this.ViewItemMenuItem = new MenuItem();
			this.CopyToClipboardMenuItem = new System.Windows.Forms.MenuItem();
			this.ImportRegistryFileMenuItem = new System.Windows.Forms.MenuItem();
			this.Separator1MenuItem = new System.Windows.Forms.MenuItem();
			this.AboutMenuItem = new MenuItem();
			this.MainListView = new ListView();
			this.OneAndOnlyColumn = new ColumnHeader();

			this.MainMenu.MenuItems.Add(this.CloseMenuItem);
			this.MainMenu.MenuItems.Add(this.MenuMenuItem);
			CloseMenuItem.Text = "@Close";
			CloseMenuItem.Click += new EventHandler(CloseMenuItem_Click);

			this.MenuMenuItem.MenuItems.Add(this.ViewItemMenuItem);
			this.MenuMenuItem.MenuItems.Add(this.CopyToClipboardMenuItem);
			this.MenuMenuItem.MenuItems.Add(this.ImportRegistryFileMenuItem);
			this.MenuMenuItem.MenuItems.Add(Separator1MenuItem);
			this.MenuMenuItem.MenuItems.Add(this.AboutMenuItem);
			MenuMenuItem.Text = @"@Menu";
			
			ViewItemMenuItem.Text = @"@ViewItem";
			ViewItemMenuItem.Click += new EventHandler(ViewItemMenuItem_Click);

			this.CopyToClipboardMenuItem.Text = "@Copy";
			this.CopyToClipboardMenuItem.Click += new EventHandler(CopyToClipboardMenuItem_Click);

			this.ImportRegistryFileMenuItem.Text = "@ImportRegFile";
			this.ImportRegistryFileMenuItem.Click += new EventHandler(ImportRegistryFileMenuItem_Click);

			this.Separator1MenuItem.Text = "-";

			this.AboutMenuItem.Text = "@About";
			this.AboutMenuItem.Click += new EventHandler(AboutMenuItem_Click);

			this.MainListView.Columns.Add(this.OneAndOnlyColumn);
			this.MainListView.HeaderStyle = ColumnHeaderStyle.None;
			this.MainListView.Location = new System.Drawing.Point(3, 3);
			this.MainListView.Size = new System.Drawing.Size(170, 174);
			this.MainListView.View = View.Details;
			this.MainListView.KeyPress += new KeyPressEventHandler(MainListView_KeyPress);

			this.OneAndOnlyColumn.Text = "-";
			this.OneAndOnlyColumn.Width = 376;

			this.ClientSize = new System.Drawing.Size(176, 180);
			this.Controls.Add(this.MainListView);
			this.Menu = this.MainMenu;
			this.Text = "@DeviceInfo";
		}

		private void InitializeControls()
		{
			MainListView.FullRowSelect = true;
			MainListView.Left = -1;
			MainListView.Top = -1;
			MainListView.Width = this.Width + 2;
			MainListView.Height = this.Height + 2;
			// The single column runs almost the full form width: a 176-pixel-wide form gives a
			// 168-pixel column.
			MainListView.Columns[0].Width = this.Width - 8;
			MainListView.Visible = true;
			MainListView.Focus();
		}

		private void Localization()
		{
			this.Text = Resources.ShortApplicationName;
			MenuMenuItem.Text = Resources.MenuMenuItem;
			ViewItemMenuItem.Text = Resources.ViewItemMenuItem;
			CopyToClipboardMenuItem.Text = Resources.CopyToClipboardMenuItem;
			ImportRegistryFileMenuItem.Text = Resources.ImportRegistryFileMenuItem;
			AboutMenuItem.Text = Resources.AboutMenuItem;
			CloseMenuItem.Text = Resources.CloseMenuItem;
		}

		private void ViewItem()
		{
			// With nothing selected the command does nothing; otherwise only the first selected
			// row is shown.
			if (MainListView.SelectedIndices == null || MainListView.SelectedIndices.Count <= 0)
			{
				return;
			}

			ListViewItem selectedItem = MainListView.Items[MainListView.SelectedIndices[0]];
			MessageBox.Show(selectedItem.Text, Resources.ShortApplicationName, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		private void MainListView_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)13)
			{
				ViewItem();
			}
		}
		
		private void ViewItemMenuItem_Click(object sender, EventArgs e)
		{
			ViewItem();
		}

		private void CloseMenuItem_Click(object sender, EventArgs e)
		{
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

		private void AboutMenuItem_Click(object sender, EventArgs e)
		{
			_commons.ShowAboutBox();
		}
	}
}
