/*
 * A file-open dialog built from plain controls: a folder box lists the immediate subfolders of a
 * starting directory, a type box lists filter descriptions, and a list shows the matching files.
 * InitialDirectory, Filter and FilterIndex must be set before the form loads. OnLoad fills all
 * three controls from them and only then hooks the change handlers. Changing the folder or the
 * type refills the file list, and OK stores the chosen path in FileName and closes with
 * DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Zentevo.WindowsCE.IO;

namespace Zentevo.WindowsMobile.Forms
{
	public class SmpOpenFileForm : System.Windows.Forms.Form
	{
		string _initialDirectory = SpecialFolder.GetPath(SpecialFolderType.Personal);
		string _filterText;
		int _filterIndex = 1;
		string _fileName = null;
		int _firstItemClickCount = 0;
		int _lastItemClickCount = 0;

		private System.Windows.Forms.MainMenu MainMenu;
		private System.Windows.Forms.MenuItem OkMenuItem;
		private System.Windows.Forms.MenuItem CancelMenuItem;
		private System.Windows.Forms.ComboBox FolderComboBox;
		private System.Windows.Forms.ComboBox TypeComboBox;
		private System.Windows.Forms.ListView FilesListView;
		private System.Windows.Forms.ColumnHeader FileNameColumnHeader;

		public SmpOpenFileForm()
		{
			InitializeComponent();

            System.Resources.ResourceManager resManager = new System.Resources.ResourceManager(typeof(SmpOpenFileForm));
			// The resource filter is only a default; setting Filter afterwards replaces it.
			_filterText = resManager.GetString("FilterText");

			FolderComboBox.Width = this.Width;
			TypeComboBox.Width = this.Width;
			FilesListView.Width = this.Width;
			// Stretches the list so its bottom meets the form's bottom edge.
			FilesListView.Height = this.Height - FilesListView.Top;
		}

		public string InitialDirectory
		{
			get { return _initialDirectory; }
			set { _initialDirectory = value; }
		}

		public string Filter
		{
			get { return _filterText; }
			set { _filterText = value; }
		}

		public int FilterIndex
		{
			get { return _filterIndex; }
			set { _filterIndex = value; }
		}

		public string FileName
		{
			get { return _fileName; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			FillDirectoriesComboBox();
			FillTypeComboBox();
			FillFilesListView();

			// These are hooked after the initial fill, so selecting the first folder and type
			// during loading does not refill the list beyond the single explicit call.
			FolderComboBox.SelectedValueChanged += new EventHandler(FolderComboBox_SelectedValueChanged);
			TypeComboBox.SelectedValueChanged += new EventHandler(TypeComboBox_SelectedValueChanged);
			FilesListView.KeyUp += new KeyEventHandler(FilesListView_KeyUp);

			FilesListView.Focus();
		}

		private void InitializeComponent()
		{
            System.Resources.ResourceManager resManager = new System.Resources.ResourceManager(typeof(SmpOpenFileForm));
			this.MainMenu = new System.Windows.Forms.MainMenu();
			this.OkMenuItem = new System.Windows.Forms.MenuItem();
			this.CancelMenuItem = new System.Windows.Forms.MenuItem();
			this.FolderComboBox = new System.Windows.Forms.ComboBox();
			this.TypeComboBox = new System.Windows.Forms.ComboBox();
			this.FilesListView = new System.Windows.Forms.ListView();
			this.FileNameColumnHeader = new System.Windows.Forms.ColumnHeader();

			this.MainMenu.MenuItems.Add(this.OkMenuItem);
			this.MainMenu.MenuItems.Add(this.CancelMenuItem);
			this.OkMenuItem.Text = resManager.GetString("OkMenuItem.Text");
			this.OkMenuItem.Click += new System.EventHandler(this.OkMenuItem_Click);
			this.CancelMenuItem.Text = resManager.GetString("CancelMenuItem.Text");
			this.CancelMenuItem.Click += new System.EventHandler(this.CancelMenuItem_Click);

			this.FolderComboBox.Location = new System.Drawing.Point(1, 1);
			this.FolderComboBox.Size = new System.Drawing.Size(174, 21);

			this.TypeComboBox.Location = new System.Drawing.Point(1, 28);
			this.TypeComboBox.Size = new System.Drawing.Size(174, 21);

			this.FilesListView.Columns.Add(this.FileNameColumnHeader);
			this.FilesListView.Location = new System.Drawing.Point(0, 55);
			this.FilesListView.Size = new System.Drawing.Size(176, 128);
			this.FilesListView.View = System.Windows.Forms.View.Details;

			this.FileNameColumnHeader.Text = resManager.GetString("FileNameColumnHeader.Text");
			this.FileNameColumnHeader.Width = 160;

			this.ClientSize = new System.Drawing.Size(634, 441);
			this.Controls.Add(this.FolderComboBox);
			this.Controls.Add(this.TypeComboBox);
			this.Controls.Add(this.FilesListView);
			this.Menu = this.MainMenu;
			this.Text = resManager.GetString("$this.Text");
		}

		private void FillDirectoriesComboBox()
		{
			// A missing starting directory falls back to the root, which also changes what
			// GetCurrentDirectory and FileName are built from.
			if (!Directory.Exists(_initialDirectory))
			{
				_initialDirectory = @"\";
			}

			string[] directories = Directory.GetDirectories(_initialDirectory);

			Array.Sort(directories);
			foreach(string directory in directories)
			{
				// Cuts off the parent path and the separator, leaving the bare folder name. For
				// example, "\Docs\Photos" under "\Docs" becomes "Photos".
				string dir = directory.Substring(_initialDirectory.Length).Replace(Path.DirectorySeparatorChar.ToString(), string.Empty);

				this.FolderComboBox.Items.Add(dir);
			}

			if (FolderComboBox.Items.Count > 0)
			{
				FolderComboBox.SelectedIndex = 0;
			}
		}

		private void FillTypeComboBox()
		{
			string[] filters = _filterText.Split('|');

			// Filter holds description|pattern pairs, so an odd piece count is rejected;
			// "Registry|*.reg" gives one entry, "Registry".
			if (filters.Length % 2 != 0)
			{
				throw new ArgumentException("Invalid Filter: " + _filterText);
			}

			for(int i=0;i<filters.Length;i+=2)
			{
				this.TypeComboBox.Items.Add(filters[i]);
			}

			// FilterIndex is one-based: 1 selects the first description.
			this.TypeComboBox.SelectedIndex = _filterIndex - 1;
		}

		private void FillFilesListView()
		{
			FilesListView.Items.Clear();

			string[] files = Directory.GetFiles(this.GetCurrentDirectory(), this.GetCurrentFilter());
			Array.Sort(files);

			foreach(string file in files)
			{
				FileInfo fileInfo = new FileInfo(file);

				this.FilesListView.Items.Add(new ListViewItem(fileInfo.Name));
			}
		}

		private string GetCurrentDirectory()
		{
			// With no subfolders nothing is selected, and files are listed from the starting
			// directory itself.
			if (FolderComboBox.SelectedItem == null)
			{
				return _initialDirectory;
			}
			return Path.Combine(_initialDirectory, FolderComboBox.SelectedItem.ToString());
		}

		private string GetCurrentFilter()
		{
			// Patterns sit at odd positions: type index 1 picks piece 3.
			return _filterText.Split('|')[((this.TypeComboBox.SelectedIndex * 2) + 1)];
		}

		private string GetCurrentFile()
		{
			// Only exactly one selected row counts; none or several yields null, and OK then does
			// nothing.
			int index = (FilesListView.SelectedIndices.Count == 1 ? FilesListView.SelectedIndices[0] : -1);

			if (index == -1)
			{
				return null;
			}

			return FilesListView.Items[index].Text;
		}

		private void FolderComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			FillFilesListView();
		}

		private void TypeComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			FillFilesListView();
		}

		private void OkMenuItem_Click(object sender, EventArgs e)
		{
			string fileName = GetCurrentFile();

			if (fileName != null)
			{
				_fileName = Path.Combine(GetCurrentDirectory(), fileName);
				DialogResult = DialogResult.OK;
			}
		}

		private void CancelMenuItem_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;			
		}
		
		private void FilesListView_KeyUp(object sender, KeyEventArgs e)
		{
			// Key handling moves focus out of the list: with no focused row it goes to the folder
			// box, Left goes to the folder box, and Right goes to the type box.
			if (FilesListView.FocusedItem == null)
			{
				FolderComboBox.Focus();
				return;
			}
			
			if (e.KeyCode == Keys.Left)
			{
				FolderComboBox.Focus();
				return;
			}
			
			if (e.KeyCode == Keys.Right)
			{
				TypeComboBox.Focus();
				return;
			}
			
			// Up on the first row counts presses; the second such press moves focus to the type
			// box and resets the count. Down on the last row does the same toward the folder box.
			if ((e.KeyCode == Keys.Up)
				&& (FilesListView.FocusedItem.Index == 0))
			{
				_firstItemClickCount++;
			
				if (_firstItemClickCount == 2)
				{
					_firstItemClickCount = 0;
					TypeComboBox.Focus();
				}
				
				return;
			}
			
			if ((e.KeyCode == Keys.Down)
				&& (FilesListView.FocusedItem.Index == FilesListView.Items.Count - 1))
			{
				_lastItemClickCount++;
			
				if (_lastItemClickCount == 2)
				{
					_lastItemClickCount = 0;
					FolderComboBox.Focus();
				}
				
				return;
			}

		}
	}
}
