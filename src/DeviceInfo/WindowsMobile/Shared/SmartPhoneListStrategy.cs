/*
 * Writes device-info output into one ListView as plain rows. Headers become upper-cased text
 * between dashes, values are added as given, and each footer is an empty row separating sections.
 */
using System;
using System.Windows.Forms;

namespace Zentevo.DeviceInfo.WindowsMobile.Shared
{
	public class SmartPhoneListStrategy : IDeviceInfoListStrategy
	{
		readonly ListView _listView;

		public SmartPhoneListStrategy(ListView listView)
		{
			_listView = listView;
		}

		#region IDeviceInfoListStrategy Implementierung

		void IDeviceInfoListStrategy.AddHeader(string text)
		{
			_listView.Items.Add(new ListViewItem("-- " + text.ToUpper() + " --"));
		}

		void IDeviceInfoListStrategy.AddValue(string text)
		{
			_listView.Items.Add(new ListViewItem(text));
		}

		void IDeviceInfoListStrategy.AddFooter()
		{
			_listView.Items.Add(new ListViewItem(string.Empty));
		}

		#endregion
	}
}
