/*
 * Places labels in one column with a fixed border and stretches their widths to the form width.
 * Room is kept for a vertical scroll bar when content runs past the form's bottom. The scroll bar
 * width is measured once, in the constructor, so a fresh instance is needed after the form's
 * height or contents change.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Zentevo.DeviceInfo
{
	public class ControlUtility
	{
		[DllImport("coredll")]
		private static extern int GetSystemMetrics(int index);
		private readonly Form _form;
		private readonly int _border;
		private readonly int _verticalScrollBarWidth;

		public ControlUtility(Form form, int border)
		{
			_form = form;
			_border = border;
			_verticalScrollBarWidth = GetVerticalScrollBarWidth();
		}

		public void AdjustLabel(Label labelLabel, Label valueLabel)
		{
			labelLabel.Left = _border;
			valueLabel.Left = labelLabel.Width + 2 * _border;
			// With border 8, form width 240, no scroll bar and a 28-wide label, the value starts
			// at 44 and is 240-24-0-28 = 188 wide.
			valueLabel.Width = _form.Width - 3 * _border - _verticalScrollBarWidth
				- labelLabel.Width;
		}

		public void AdjustLabel(Label label)
		{
			label.Left = _border;
			label.Width = _form.Width - 2 * _border - _verticalScrollBarWidth;
		}

		private int GetVerticalScrollBarWidth()
		{
			// Any control whose bottom lies below the form height counts as overflow, so the
			// system scroll bar width is reserved; otherwise 0 is used.
			foreach (Control control in _form.Controls)
				if (control.Bottom > _form.Height)
					return GetSystemMetrics(2); // SM_CXVSCROLL
			return 0;
		}
	}
}
