/*
 * Tests the open-file form by showing it as a modal dialog on the device. Each test builds a
 * "docs" tree under Root with Files and sets the dialog's properties. It then passes Modals the
 * ShowDialog call and a callback that receives the shown form. The callback reaches private
 * controls by name through Field and Click, copies what it sees into locals and closes the form,
 * so the assertions run only after ShowDialog returns.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zentevo.WindowsMobile.Forms;

namespace Zentevo.Tests
{
	public class SmpOpenFileFormTests : DeviceTest
	{
		[Fact]
		public void ReturnsTheFilePickedWithInitialDirectoryAndFilter()
		{
			// top.reg sits directly in docs and w.txt does not match *.reg, so only y.reg and
			// z.reg from folder a are expected. Folder b is created first, yet the folders are
			// expected in the order a, b.
			string docs = Files("b/x.reg", "a/y.reg", "a/z.reg", "a/w.txt", "top.reg");
			// FilterIndex counts from 1, so 2 picks "Registry files".
			using (var dialog = new SmpOpenFileForm { InitialDirectory = docs, Filter = "Text files|*.txt|Registry files|*.reg", FilterIndex = 2 })
			{
				string[] folders = null, types = null, files = null;
				bool openAfterOkWithoutFile = false;
				DialogResult result = DialogResult.None;
				Modals(() => result = dialog.ShowDialog(), form =>
				{
					folders = Items(Field<ComboBox>(form, "FolderComboBox").Items);
					types = Items(Field<ComboBox>(form, "TypeComboBox").Items);
					ListView list = Field<ListView>(form, "FilesListView");
					files = Items(list.Items);
					Click(form, "OkMenuItem");
					// An OK click with nothing selected must leave DialogResult at None, which
					// keeps the dialog open.
					openAfterOkWithoutFile = form.DialogResult == DialogResult.None;
					// Item 1 is z.reg, so FileName is expected as docs/a/z.reg.
					list.Items[1].Selected = true;
					Click(form, "OkMenuItem");
				});

				Assert.Equal(new[] { "a", "b" }, folders);
				Assert.Equal(new[] { "Text files", "Registry files" }, types);
				Assert.Equal(new[] { "y.reg", "z.reg" }, files);
				Assert.True(openAfterOkWithoutFile);
				Assert.Equal(DialogResult.OK, result);
				Assert.Equal(Path.Combine(docs, "a", "z.reg"), dialog.FileName);
			}
		}

		[Fact]
		public void WithoutSettingsListsMyDocumentsWithAllFilesAndCancels()
		{
			// With no InitialDirectory set, the listing is expected from "My Documents" under
			// Root.
			Directory.CreateDirectory(Path.Combine(Root, "My Documents"));
			File.WriteAllText(Path.Combine(Root, "My Documents", "notes.txt"), string.Empty);
			using (var dialog = new SmpOpenFileForm())
			{
				string[] texts = null, types = null, files = null;
				DialogResult result = DialogResult.None;
				Modals(() => result = dialog.ShowDialog(), form =>
				{
					texts = new[] { form.Text, Field<MenuItem>(form, "OkMenuItem").Text, Field<MenuItem>(form, "CancelMenuItem").Text, Field<ColumnHeader>(form, "FileNameColumnHeader").Text };
					types = Items(Field<ComboBox>(form, "TypeComboBox").Items);
					files = Items(Field<ListView>(form, "FilesListView").Items);
					Click(form, "CancelMenuItem");
				});

				Assert.Equal(new[] { "Open", "OK", "Cancel", "Name" }, texts);
				Assert.Equal(new[] { "All files (*.*)" }, types);
				Assert.Equal(new[] { "notes.txt" }, files);
				Assert.Equal(DialogResult.Cancel, result);
				// Cancelling leaves FileName null.
				Assert.Null(dialog.FileName);
			}
		}

		[Fact]
		public void ChangingFolderOrTypeListsTheirFiles()
		{
			string docs = Files("a/y.reg", "b/x.reg", "b/w.txt");
			using (var dialog = new SmpOpenFileForm { InitialDirectory = docs, Filter = "Registry files|*.reg|Text files|*.txt" })
			{
				var lists = new System.Collections.Generic.List<string[]>();
				Modals(() => dialog.ShowDialog(), form =>
				{
					ListView files = Field<ListView>(form, "FilesListView");
					// Index 1 is folder b, which should list x.reg. Switching the type to *.txt
					// should then list only w.txt.
					Field<ComboBox>(form, "FolderComboBox").SelectedIndex = 1;
					lists.Add(Items(files.Items));
					Field<ComboBox>(form, "TypeComboBox").SelectedIndex = 1;
					lists.Add(Items(files.Items));
					form.Close();
				});

				Assert.Equal(new[] { new[] { "x.reg" }, new[] { "w.txt" } }, lists);
			}
		}

		[Fact]
		public void RefusesAFilterWithAnOddNumberOfParts()
		{
			using (var dialog = new SmpOpenFileForm { InitialDirectory = Files("a.reg"), Filter = "Text|*.txt|Reg" })
			{
				// OnLoad is called through reflection so that the filter is parsed without showing
				// the dialog, which wraps the thrown exception in a TargetInvocationException.
				// "Text|*.txt|Reg" splits into three parts, so one name has no pattern.
				MethodInfo load = typeof(Form).GetMethod("OnLoad", BindingFlags.Instance | BindingFlags.NonPublic);
				var refusal = Assert.Throws<TargetInvocationException>(() => load.Invoke(dialog, new object[] { EventArgs.Empty }));
				Assert.IsType<ArgumentException>(refusal.InnerException);
				Assert.Equal("Invalid Filter: Text|*.txt|Reg", refusal.InnerException.Message);
			}
		}

		[Fact]
		public void KeysMoveBetweenTheThreeParts()
		{
			string docs = Files("a/x.reg", "a/y.reg", "a/z.reg");
			using (var dialog = new SmpOpenFileForm { InitialDirectory = docs, Filter = "Registry files|*.reg|Text files|*.txt" })
			{
				var focus = new System.Collections.Generic.List<string>();
				Modals(() => dialog.ShowDialog(), form =>
				{
					ListView files = Field<ListView>(form, "FilesListView");
					// OnKeyUp is invoked directly on the list view, and DoEvents lets any focus
					// change settle before it is read.
					MethodInfo keyUp = typeof(Control).GetMethod("OnKeyUp", BindingFlags.Instance | BindingFlags.NonPublic);
					Action<int, Keys[]> press = (item, keys) =>
					{
						files.Focus();
						if (item >= 0)
						{
							files.Items[item].Focused = true;
						}
						foreach (Keys key in keys)
						{
							keyUp.Invoke(files, new object[] { new KeyEventArgs(key) });
							Application.DoEvents();
							focus.Add(files.Focused ? "files" : Field<ComboBox>(form, "FolderComboBox").Focused ? "folder" : Field<ComboBox>(form, "TypeComboBox").Focused ? "type" : "?");
						}
					};
					press(1, new[] { Keys.Left });
					press(1, new[] { Keys.Right });
					// From item 0, the first Up is expected to keep focus in files and the second
					// to move it to the type box.
					press(0, new[] { Keys.Up, Keys.Up });
					// From the last item, the first Down is expected to stay in files and the
					// second to reach the folder box.
					press(2, new[] { Keys.Down, Keys.Down });
					Field<ComboBox>(form, "TypeComboBox").SelectedIndex = 1;
					// *.txt matches nothing in folder a, so Down on the empty list goes straight
					// to the folder box.
					press(-1, new[] { Keys.Down });
					form.Close();
				});

				Assert.Equal(new[] { "folder", "type", "files", "type", "files", "folder", "folder" }, focus);
			}
		}

		/// <summary>
		/// Makes the files (and their folders) below a folder "docs" of the device and returns it.
		/// </summary>
		string Files(params string[] names)
		{
			string docs = Path.Combine(Root, "docs");
			foreach (string name in names)
			{
				string file = Path.Combine(docs, name);
				// Nested names such as "a/y.reg" need their folder first, and making an existing
				// folder again is harmless.
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, name);
			}
			return docs;
		}
	}
}
