using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisCommonTools3
{
	/// <summary>
	/// The inline editor of a time span: a text box with the time as "d.hh:mm:ss". Enter or leaving
	/// the box stores a time within the editable range into item 0 (in stored units, i.e. seconds
	/// times the time dimension of item 1); a time outside the range or not readable is shown red
	/// and not stored.
	/// </summary>
	public class CTimeEditEmbeddedControl : TextBox
	{
		private readonly IList<ITreeItem> m_data;

		public CTimeEditEmbeddedControl(IList<ITreeItem> a_data)
		{
			m_data = a_data;
			long nDimension = long.Parse(a_data[1].Value);
			Text = new CTimeSpan(long.Parse(a_data[0].Value) / nDimension).ToString();
			KeyDown += (s, e) =>
			{
				if (e.Key == Key.Enter)
					apply();
			};
			LostFocus += (s, e) => apply();
		}

		private void apply()
		{
			long nDimension = long.Parse(m_data[1].Value);
			TimeSpan time;
			if (TimeSpan.TryParse(Text, out time))
			{
				long nSeconds = (long)time.TotalSeconds;
				if (nSeconds >= long.Parse(m_data[2].Value) / nDimension && nSeconds <= long.Parse(m_data[3].Value) / nDimension)
				{
					m_data[0].Value = (nSeconds * nDimension).ToString();
					ClearValue(ForegroundProperty);
					return;
				}
			}
			Foreground = Brushes.Red;
		}
	}
}
