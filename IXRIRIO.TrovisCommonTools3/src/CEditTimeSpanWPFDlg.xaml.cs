/*
 * Edits a CTimeSpan in a modal WPF window with four numeric sliders for days, hours, minutes and
 * seconds, bound to the window's own dependency properties. The caller sets time, minTime, maxTime
 * and the four availability flags before showing it, and reads time back afterwards. Each slider
 * handler reruns updateErrorText, which derives errorText and isRangeValid from slider validity
 * and the min/max bounds. The title and labels are read from CStaticLanguage.rm in the
 * constructor, so the language must be chosen before the window is created.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.StandardTrovisCommonTools3;

namespace IXRIRIO.TrovisCommonTools3
{
	/// <summary>
	/// Interaction logic for CEditTimeSpanWPFDlg.xaml
	/// </summary>
	public partial class CEditTimeSpanWPFDlg : Window
	{
		public CEditTimeSpanWPFDlg()
		{
			InitializeComponent();
			// Assumes a running Application with a MainWindow; without one this line throws a
			// NullReferenceException before any property can be set.
			Icon = Application.Current.MainWindow.Icon;
			Title = CStaticLanguage.rm.getString("CEditTimeSpanDlg");

			m_ctrlDaysTextBlock.Text = CStaticLanguage.rm.getString("m_ctrlDaysLabel");
			m_ctrlHoursTextBlock.Text = CStaticLanguage.rm.getString("m_ctrlHoursLabel");
			m_ctrlMinutesTextBlock.Text = CStaticLanguage.rm.getString("m_ctrlMinutesLabel");
			m_ctrlSecondsTextBlock.Text = CStaticLanguage.rm.getString("m_ctrlSecondsLabel");

			// Binding paths in the XAML resolve against this window, so they see time, the flags,
			// errorText and isRangeValid directly.
			this.DataContext = this;

			// Lifts the slider's upper limit so days are not capped by the slider; the only upper
			// bound checked in code is maxTime in updateErrorText.
			m_ctrlDaysNumericSlider.Maximum = double.MaxValue;
		}


		/// <summary>
		/// The default CTimeSpan in the metadata is one instance shared by every dialog that never
		/// assigns time.
		/// </summary>
		public static DependencyProperty timeProperty = DependencyProperty.Register("time", typeof(CTimeSpan), typeof(CEditTimeSpanWPFDlg), new FrameworkPropertyMetadata(new CTimeSpan()));
		public CTimeSpan time
		{
			get { return (CTimeSpan)GetValue(timeProperty); }
			set { SetValue(timeProperty, value); }
		}


		public static DependencyProperty minTimeProperty = DependencyProperty.Register("minTime", typeof(CTimeSpan), typeof(CEditTimeSpanWPFDlg), new FrameworkPropertyMetadata(new CTimeSpan()));
		public CTimeSpan minTime
		{
			get { return (CTimeSpan)GetValue(minTimeProperty); }
			set { SetValue(minTimeProperty, value); }
		}


		public static DependencyProperty maxTimeProperty = DependencyProperty.Register("maxTime", typeof(CTimeSpan), typeof(CEditTimeSpanWPFDlg), new FrameworkPropertyMetadata(new CTimeSpan()));
		public CTimeSpan maxTime
		{
			get { return (CTimeSpan)GetValue(maxTimeProperty); }
			set { SetValue(maxTimeProperty, value); }
		}


		public static DependencyProperty isDaysAvailableProperty = DependencyProperty.Register("isDaysAvailable", typeof(bool), typeof(CEditTimeSpanWPFDlg), new FrameworkPropertyMetadata(false));
		public bool isDaysAvailable
		{
			get { return (bool)GetValue(isDaysAvailableProperty); }
			set { SetValue(isDaysAvailableProperty, value); }
		}


		public static DependencyProperty isHoursAvailableProperty = DependencyProperty.Register("isHoursAvailable", typeof(bool), typeof(CEditTimeSpanWPFDlg), new FrameworkPropertyMetadata(false));
		public bool isHoursAvailable
		{
			get { return (bool)GetValue(isHoursAvailableProperty); }
			set { SetValue(isHoursAvailableProperty, value); }
		}


		public static DependencyProperty isMinutesAvailableProperty = DependencyProperty.Register("isMinutesAvailable", typeof(bool), typeof(CEditTimeSpanWPFDlg), new FrameworkPropertyMetadata(false));
		public bool isMinutesAvailable
		{
			get { return (bool)GetValue(isMinutesAvailableProperty); }
			set { SetValue(isMinutesAvailableProperty, value); }
		}


		public static DependencyProperty isSecondsAvailableProperty = DependencyProperty.Register("isSecondsAvailable", typeof(bool), typeof(CEditTimeSpanWPFDlg), new FrameworkPropertyMetadata(false));
		public bool isSecondsAvailable
		{
			get { return (bool)GetValue(isSecondsAvailableProperty); }
			set { SetValue(isSecondsAvailableProperty, value); }
		}


		/// <summary>
		/// Starts true and is recomputed only by updateErrorText, so a time that is out of range
		/// when the dialog opens counts as valid until a slider handler runs.
		/// </summary>
		public static DependencyProperty isRangeValidProperty = DependencyProperty.Register("isRangeValid", typeof(bool), typeof(CEditTimeSpanWPFDlg), new FrameworkPropertyMetadata(true));
		public bool isRangeValid
		{
			get { return (bool)GetValue(isRangeValidProperty); }
			set { SetValue(isRangeValidProperty, value); }
		}


		public static DependencyProperty errorTextProperty = DependencyProperty.Register("errorText", typeof(string), typeof(CEditTimeSpanWPFDlg), new FrameworkPropertyMetadata(""));
		public string errorText
		{
			get { return (string)GetValue(errorTextProperty); }
			set { SetValue(errorTextProperty, value); }
		}


		/// <summary>
		/// Later checks overwrite earlier messages, so a too-low time outranks a too-high one, and
		/// both outrank an invalid slider. Example: minTime 60 s, time 30 s and the hours slider
		/// invalid gives the strTimeSpanTooLow text with $MIN_TIME$ replaced by minTime.ToString().
		/// isRangeValid is true only when no check matched.
		/// </summary>
		private void updateErrorText()
		{
			string errorText = "";
			if (!m_ctrlDaysNumericSlider.hasValidValue) errorText = CStaticLanguage.rm.getString ("strInvalidRange");
			if (!m_ctrlHoursNumericSlider.hasValidValue) errorText = CStaticLanguage.rm.getString("strInvalidRange");
			if (!m_ctrlMinutesNumericSlider.hasValidValue) errorText = CStaticLanguage.rm.getString("strInvalidRange");
			if (!m_ctrlSecondsNumericSlider.hasValidValue) errorText = CStaticLanguage.rm.getString("strInvalidRange");
			if (time.totalSeconds > maxTime.totalSeconds) errorText = CStaticLanguage.rm.getString ("strTimeSpanTooHigh").Replace ("$MAX_TIME$", maxTime.ToString());
			if (time.totalSeconds < minTime.totalSeconds) errorText = CStaticLanguage.rm.getString ("strTimeSpanTooLow").Replace ("$MIN_TIME$", minTime.ToString());

			this.errorText = errorText;
			this.isRangeValid = errorText == "";
		}


		/// <summary>
		/// Value changes and validity changes of all four sliders rerun the same check, so
		/// errorText and isRangeValid follow either kind of change.
		/// </summary>
		private void m_ctrlDaysNumericSlider_valueChangedEvent(object sender, System.EventArgs e)
		{
			updateErrorText();
		}


		private void m_ctrlHoursNumericSlider_valueChangedEvent(object sender, System.EventArgs e)
		{
			updateErrorText();
		}


		private void m_ctrlMinutesNumericSlider_valueChangedEvent(object sender, System.EventArgs e)
		{
			updateErrorText();
		}


		private void m_ctrlSecondsNumericSlider_valueChangedEvent(object sender, System.EventArgs e)
		{
			updateErrorText();
		}


		private void m_ctrlDaysNumericSlider_hasValidValueChangedEvent(object sender, System.EventArgs e)
		{
			updateErrorText();
		}


		private void m_ctrlHoursNumericSlider_hasValidValueChangedEvent(object sender, System.EventArgs e)
		{
			updateErrorText();
		}



		private void m_ctrlMinutesNumericSlider_hasValidValueChangedEvent(object sender, System.EventArgs e)
		{
			updateErrorText();
		}


		private void m_ctrlSecondsNumericSlider_hasValidValueChangedEvent(object sender, System.EventArgs e)
		{
			updateErrorText();
		}
	}
}
