/*
 * Places labels across the form's width, leaving room for a vertical scroll bar only if some
 * control already reached below the form's bottom when this object was constructed.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Zentevo.DeviceInfo.WindowsMobile.Shared
{
	public class ControlUtility
	{
		readonly Form _form;
		readonly int _border;
		readonly int _verticalScrollBarWidth;

		[DllImport("coredll", SetLastError=false)]
		private extern static int GetSystemMetrics(int index);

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
			// For example, with form width 240, border 4, no scroll bar and a label 80 wide, the
			// value starts at 88 and is 148 wide.
			valueLabel.Width = _form.Width - 3 * _border - _verticalScrollBarWidth - labelLabel.Width;
		}

		public void AdjustLabel(Label label)
		{
			label.Left = _border;
			label.Width = _form.Width - 2 * _border - _verticalScrollBarWidth;
		}

		private int GetVerticalScrollBarWidth()
		{
			foreach(Control control in _form.Controls)
			{
				if (control.Bottom > _form.Height)
				{
					return GetSystemMetrics(2);
				}
			}

			return 0;
		}
	}
}
