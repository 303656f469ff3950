/*
 * Edits a TimeSpan through days, hours, minutes and seconds text boxes and spin buttons. The
 * timeSpan getter parses the four texts; the setter clamps, writes the fields with the change
 * event silenced, then raises it once. Holding Up, Down or a spin button steps the focused field
 * once, then a 150 ms timer repeats until release, carrying each wrap into the field before.
 * UserControl_Loaded must run before any stepping, as it fills the per-field metadata and wires
 * text validation. While repeating, TimeSpanChanged is throttled to one per second.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;


namespace IXRIRIO.Common.Controls
{
    /// <summary>
    /// Provides a user interface for <see cref="System.TimeSpan">time span</see> selection.
    /// </summary>
    public partial class CTimeBox : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Meta data of a text box.
        /// </summary>
        private struct TTextBoxMetaData
        {
            /// <summary>
            /// Gets/sets the action step size.
            /// </summary>
            public int actionStepSize
            {
                get;
                set;
            }


            /// <summary>
            /// Gets/sets the format string.
            /// </summary>
            public string formatString
            {
                get;
                set;
            }


            /// <summary>
            /// Gets/sets the maximum value.
            /// </summary>
            public int maxValue
            {
                get;
                set;
            }


            /// <summary>
            /// Gets/sets the minimum value.
            /// </summary>
            public int minValue
            {
                get;
                set;
            }


            /// <summary>
            /// Gets/sets the <see cref="System.Windows.Controls.TextBox">text box</see>.
            /// </summary>
            public TextBox textBox
            {
                get;
                set;
            }
        }


        /// <summary>
        /// Order matters: a wrapping field carries into index minus one, so seconds carry into
        /// minutes, minutes into hours and hours into days; days, at index 0, have nowhere to
        /// carry.
        /// </summary>
        private const int DAYS_TEXT_BOX_INDEX    = 0;
        private const int HOURS_TEXT_BOX_INDEX   = 1;
        private const int MINUTES_TEXT_BOX_INDEX = 2;
        private const int SECONDS_TEXT_BOX_INDEX = 3;

        /// <summary>
        /// Defaults are days off, seconds on, every step size 1 and carrying on. The step sizes are
        /// copied into the field metadata in UserControl_Loaded, so changing them after loading
        /// does not change how the fields step.
        /// </summary>
        public static readonly DependencyProperty areDaysEnabledProperty = DependencyProperty.Register("areDaysEnabled", typeof(bool), typeof(CTimeBox), new FrameworkPropertyMetadata(false)); 
        public static readonly DependencyProperty areSecondsEnabledProperty = DependencyProperty.Register("areSecondsEnabled", typeof(bool), typeof(CTimeBox), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty daysActionStepSizeProperty = DependencyProperty.Register("daysActionStepSize", typeof(int), typeof(CTimeBox), new FrameworkPropertyMetadata(1)); 
        public static readonly DependencyProperty hoursActionStepSizeProperty = DependencyProperty.Register("hoursActionStepSize", typeof(int), typeof(CTimeBox), new FrameworkPropertyMetadata(1));
        public static readonly DependencyProperty isValueOverflowEnabledProperty = DependencyProperty.Register("isValueOverflowEnabled", typeof(bool), typeof(CTimeBox), new FrameworkPropertyMetadata(true)); 
        public static readonly DependencyProperty minutesActionStepSizeProperty = DependencyProperty.Register("minutesActionStepSize", typeof(int), typeof(CTimeBox), new FrameworkPropertyMetadata(1));
        public static readonly DependencyProperty secondsActionStepSizeProperty = DependencyProperty.Register("secondsActionStepSize", typeof(int), typeof(CTimeBox), new FrameworkPropertyMetadata(1)); 

        /// <summary>
        /// Raised through onTimeSpanChanged, which drops it while the timeSpan setter writes the
        /// fields and limits it to one per second during held stepping.
        /// </summary>
        public event System.EventHandler TimeSpanChanged;

        #region Dependency properties

        /// <summary>
        /// Gets/sets whether days input can be stated.
        /// </summary>
        public bool areDaysEnabled
        {
            get
            {
                return (bool)GetValue(areDaysEnabledProperty);
            }
            set
            {
                SetValue(areDaysEnabledProperty, value);
            }
        }


        /// <summary>
        /// Gets/sets whether seconds input can be stated.
        /// </summary>
        public bool areSecondsEnabled
        {
            get
            {
                return (bool)GetValue(areSecondsEnabledProperty);
            }
            set
            {
                SetValue(areSecondsEnabledProperty, value);
            }
        }


        /// <summary>
        /// Gets/sets the action step size of the days text box.
        /// </summary>
        public int daysActionStepSize
        {
            get
            {
                return (int)GetValue(daysActionStepSizeProperty);
            }
            set
            {
                // A step of 0 is accepted and leaves the days field unchanged when stepped,
                // including when a lower field carries into it.
                if (value < 0 || value > 50)
                {
                    throw new System.ArgumentOutOfRangeException("The days action step size may not be smaller than 0 and greater than 50!");
                }

                SetValue(daysActionStepSizeProperty, value);
            }
        }


        /// <summary>
        /// Gets/sets the action step size of the hours text box.
        /// </summary>
        public int hoursActionStepSize
        {
            get
            {
                return (int)GetValue(hoursActionStepSizeProperty);
            }
            set
            {
                // The step is added to the hours, which wrap at 24, e.g. 20 plus a step of 6 is
                // 26, which becomes 00 and may carry into days.
                if (value < 0 || value > 12)
                {
                    throw new System.ArgumentOutOfRangeException("The hours action step size may not be smaller than 0 and greater than 12!");
                }

                SetValue(hoursActionStepSizeProperty, value);
            }
        }
		
		
		/// <summary>
        /// Gets/sets whether the keyboard input is enabled or not.
        /// </summary>
        public bool isKeyboardInputEnabled
        {
            // This is a plain property, not a dependency property, and the constructor sets it
            // true. When false, TextBox_PreviewKeyDown swallows every key except Up, Down and Tab.
            get;
            set;
        }


        /// <summary>
        /// Gets/sets whether a value overflow is carried over to the previous field.
        /// </summary>
        public bool isValueOverflowEnabled
        {
            get
            {
                // When false, a wrapping field leaves the field before it alone, e.g. on a step
                // down minutes go from 00 to 59 with the hours kept.
                return (bool)GetValue(isValueOverflowEnabledProperty);
            }
            set
            {
                SetValue(isValueOverflowEnabledProperty, value);
            }
        }


        /// <summary>
        /// Gets/sets the maximum time span.
        /// </summary>
        public TimeSpan maxTimeSpan
        {
            get
            {
                return m_maxTimeSpan;
            }
            set
            {
                // Lowering the maximum below the current value rewrites the fields through the
                // timeSpan setter, which also raises TimeSpanChanged.
                m_maxTimeSpan = value;

                if (timeSpan > m_maxTimeSpan)
                {
                    timeSpan = m_maxTimeSpan;
                }
            }
        }


        /// <summary>
        /// Gets/sets the minimum time span.
        /// </summary>
        public TimeSpan minTimeSpan
        {
            get
            {
                return m_minTimeSpan;
            }
            set
            {
                // Raising the minimum above the current value moves the value up to it through the
                // timeSpan setter, which raises TimeSpanChanged.
                m_minTimeSpan = value;

                if (timeSpan < m_minTimeSpan)
                {
                    timeSpan = m_minTimeSpan;
                }
            }
        }


        /// <summary>
        /// Gets/sets the action step size of the minutes text box.
        /// </summary>
        public int minutesActionStepSize
        {
            get
            {
                return (int)GetValue(minutesActionStepSizeProperty);
            }
            set
            {
                // Under fast repeat, a step of 1 is also rounded to multiples of 5; larger steps
                // are not rounded.
                if (value < 0 || value > 30)
                {
                    throw new System.ArgumentOutOfRangeException("The minutes action step size may not be smaller than 0 and greater than 30!");
                }

                SetValue(minutesActionStepSizeProperty, value);
            }
        }


        /// <summary>
        /// Sets the input mode with the characters 'D', 'H', 'M' and 'S'. Character case is adiaphorous.
        /// </summary>
        /// <example>
        /// <code>
        /// CTimeBox l_ctrlTimeBox = new CTimeBox();
        ///
        /// l_ctrlTimeBox.mode = "HMS";
        /// l_ctrlTimeBox.mode = "hMS";
        /// l_ctrlTimeBox.mode = "hm";
        /// l_ctrlTimeBox.mode = "S";
        /// </code>
        /// </example>
        public string mode
        {
            set
            {
                // A null value throws here. A field is enabled only if its letter appears, so "hm"
                // disables days and seconds. Only IsEnabled changes, so a disabled field stays
                // visible and still takes carries from the field after it.
                string l_strLowerCaseValue = value.ToLowerInvariant();

                m_ctrlDaysTextBox.IsEnabled    = l_strLowerCaseValue.Contains("d");
                m_ctrlHoursTextBox.IsEnabled   = l_strLowerCaseValue.Contains("h");
                m_ctrlMinutesTextBox.IsEnabled = l_strLowerCaseValue.Contains("m");
                m_ctrlSecondsTextBox.IsEnabled = l_strLowerCaseValue.Contains("s");

                onPropertyChanged("mode");
            }
        }


        /// <summary>
        /// Gets/sets the action step size of the seconds text box.
        /// </summary>
        public int secondsActionStepSize
        {
            get
            {
                return (int)GetValue(secondsActionStepSizeProperty);
            }
            set
            {
                if (value < 0 || value > 30)
                {
                    throw new System.ArgumentOutOfRangeException("The seconds action step size may not be smaller than 0 and greater than 30!");
                }

                SetValue(secondsActionStepSizeProperty, value);
            }
        }


        /// <summary>
        /// Gets/sets the time span. Values outside the minimum and maximum time span are clamped.
        /// </summary>
        /// <example>
        /// <code>
        /// CTimeBox l_ctrlTimeBox = new CTimeBox();
        /// System.Windows.Controls.Grid l_ctrlGrid = new System.Windows.Controls.Grid();
        /// l_ctrlGrid.Children.Add(l_ctrlTimeBox);
        ///
        /// System.TimeSpan l_timeSpan = l_ctrlTimeBox.timeSpan;
        ///
        /// l_ctrlTimeBox.timeSpan = new System.TimeSpan(1, 2, 30, 0);
        /// </code>
        /// </example>
        public TimeSpan timeSpan
        {
            get
            {
                // Parses the texts as they stand, so it throws FormatException if any field is
                // empty or not a number. For example, days "1", hours "02", minutes "30" and
                // seconds "00" give 1.02:30:00.
                return new TimeSpan(int.Parse(m_ctrlDaysTextBox.Text), int.Parse(m_ctrlHoursTextBox.Text), int.Parse(m_ctrlMinutesTextBox.Text), int.Parse(m_ctrlSecondsTextBox.Text));
            }
            set
            {
                // The value is clamped first, so with the default bounds a negative span is
                // written as 0 and anything past 3000 days as 3000 days.
                if (value > maxTimeSpan)
                {
                    value = maxTimeSpan;
                }
                else if (value < minTimeSpan)
                {
                    value = minTimeSpan;
                }

                // Each Text assignment below fires TextChanged, whose handler calls
                // onTimeSpanChanged. This flag silences those calls, so subscribers get one event
                // after all four fields hold the new value, not up to four with a half-written
                // span.
                m_bIsTimeSpanChangedEventEnabled = false;

                // Days are written unpadded and the rest with two digits, e.g. 1 day 2 h 30 min
                // gives "1", "02", "30", "00".
                m_ctrlDaysTextBox.Text    = value.Days .ToString();
                m_ctrlHoursTextBox.Text   = value.Hours.ToString("00");
                m_ctrlMinutesTextBox.Text = value.Minutes.ToString("00");
                m_ctrlSecondsTextBox.Text = value.Seconds.ToString("00");

                m_bIsTimeSpanChangedEventEnabled = true;

                // Raised even when the clamped value equals the old one. During held stepping it
                // may only be marked pending.
                onTimeSpanChanged();
            }
        }

        #endregion

        #region Event handling and transmitting methods

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Pads a field as it loses focus: empty becomes "00" and a single digit gets a leading
        /// zero, e.g. "5" becomes "05". Longer text is left alone.
        /// </summary>
        private void checkForLeadingZeros(TextBox a_ctrlTextBox)
        {
            if (string.IsNullOrEmpty(a_ctrlTextBox.Text))
            {
                a_ctrlTextBox.Text = "00";
            }
            else if (a_ctrlTextBox.Text.Length < 2)
            {
                a_ctrlTextBox.Text = "0" + a_ctrlTextBox.Text;
            }
        }

        private void downArrowSpinButton_PreviewMouseDown(object a_sender, MouseButtonEventArgs a_mouseButtonEventArgs)
        {
            // The right button neither starts nor stops stepping and is marked handled, so only
            // the other buttons drive the spin.
            if (a_mouseButtonEventArgs.ChangedButton == MouseButton.Right)
            {
                a_mouseButtonEventArgs.Handled = true;
                return;
            }

            startAutomaticMode(ActionMode.Decreasing);
        }
        
        private void downArrowSpinButton_PreviewMouseUp(object a_sender, MouseButtonEventArgs a_mouseButtonEventArgs)
        {
            // A right-button release is ignored too, so it cannot end a hold that another button
            // started.
            if (a_mouseButtonEventArgs.ChangedButton == MouseButton.Right)
            {
                a_mouseButtonEventArgs.Handled = true;
                return;
            }

            stopAutomaticMode();
        }

        private void m_ctrlDaysTextBox_LostFocus(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // Days are not padded, so an empty field falls back to a single "0", which keeps the
            // timeSpan getter able to parse it.
            if (string.IsNullOrEmpty(m_ctrlDaysTextBox.Text))
            {
                m_ctrlDaysTextBox.Text = "0";
            }
        }

        private void m_ctrlDaysTextBox_TextChanged(object a_sender, TextChangedEventArgs a_textChangedEventArgs)
        {
            // Days accept 0 to 3000 and are written back unformatted when clamped.
            validateChangedValue((TextBox)a_sender, 0, 3000, string.Empty);
        }

        private void m_ctrlHoursTextBox_LostFocus(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            checkForLeadingZeros(m_ctrlHoursTextBox);
        }

        private void m_ctrlHoursTextBox_TextChanged(object a_sender, TextChangedEventArgs a_textChangedEventArgs)
        {
            // Hours are clamped to 0 through 23 and rewritten with two digits, e.g. "45" becomes
            // "23".
            validateChangedValue((TextBox)a_sender, 0, 23, "00");
        }

        private void m_ctrlMinutesTextBox_LostFocus(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            checkForLeadingZeros(m_ctrlMinutesTextBox);
        }

        private void m_ctrlMinutesTextBox_TextChanged(object a_sender, TextChangedEventArgs a_textChangedEventArgs)
        {
            // Minutes and seconds share the range 0 through 59.
            validateChangedValue((TextBox)a_sender, 0, 59, "00");
        }

        private void m_ctrlSecondsTextBox_LostFocus(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            checkForLeadingZeros(m_ctrlSecondsTextBox);
        }

        private void m_ctrlSecondsTextBox_TextChanged(object a_sender, TextChangedEventArgs a_textChangedEventArgs)
        {
            validateChangedValue((TextBox)a_sender, 0, 59, "00");
        }

        private void modifyValue()
        {
            // Steps the focused field. Hours switch fast mode off for the rest of the hold, so the
            // timer never reaches Fast while hours are stepped, and hours are stepped without
            // rounding.
            if (m_ctrlHoursTextBox.IsFocused)
            {
                m_bIsFastModeEnabled = false;

                modifyValueOfTextBox(HOURS_TEXT_BOX_INDEX, false);
            }
            else if (m_ctrlMinutesTextBox.IsFocused)
            {
                modifyValueOfTextBox(MINUTES_TEXT_BOX_INDEX, true);
            }
            else if (m_ctrlSecondsTextBox.IsFocused)
            {
                modifyValueOfTextBox(SECONDS_TEXT_BOX_INDEX, true);
            }
            else if (m_ctrlDaysTextBox.IsFocused)
            {
                modifyValueOfTextBox(DAYS_TEXT_BOX_INDEX, true);
            }
            else
            {
                // When no field has focus, this tries to focus the fields from seconds back to
                // days and steps the first that accepts focus through a recursive call. If none
                // accepts focus, nothing is stepped.
                for (int i = m_textBoxMetaDataArray.Length - 1; i >= 0; i--)
                {
                    if (m_textBoxMetaDataArray[i].textBox.Focus())
                    {
                        modifyValue();
                        break;
                    }
                }
            }

            // Stepping one field can overshoot a bound, e.g. a maximum of 1:30:00, a value of
            // 1:25:00 and a minutes step of 10 give 1:35:00, which is pulled back to 1:30:00.
            // Reaching the bound exactly also rewrites it and raises TimeSpanChanged.
            if (m_actionMode == ActionMode.Increasing)
            {
                if (this.timeSpan >= this.maxTimeSpan)
                {
                    this.timeSpan = this.maxTimeSpan;
                }

                return;
            }

            // A step down is checked against the minimum in the same way.
            if (this.timeSpan <= this.minTimeSpan)
            {
                this.timeSpan = this.minTimeSpan;
            }
        }

        private void modifyValueOfPreviousTextBox(int a_nCurrentTextBoxIndex)
        {
            if (!isValueOverflowEnabled)
            {
                return;
            }

            // Index 0 (days) has no previous field, so a wrapping days value carries nowhere.
            int l_nPreviousTextBoxIndex = a_nCurrentTextBoxIndex - 1;

            if (l_nPreviousTextBoxIndex >= 0)
            {
                // A hidden previous field is skipped, so the carry is dropped rather than applied
                // to a value the user cannot see.
                if (!m_textBoxMetaDataArray[l_nPreviousTextBoxIndex].textBox.IsVisible)
                {
                    return;
                }

                // The previous field steps by its own step size and without fast rounding, e.g.
                // with an hours step of 2, minutes wrapping from 59 to 00 add 2 hours.
                modifyValueOfTextBox(l_nPreviousTextBoxIndex, false);
            }
        }

        private void modifyValueOfTextBox(int a_nTextBoxIndex, bool a_bIsFasterAutomaticModeDetectionEnabled)
        {
            // Unknown is set by stopAutomaticMode, so nothing is stepped once a hold has ended.
            if (m_actionMode == ActionMode.Unknown)
            {
                return;
            }

            int l_nPassedValue = 0;

            // This is a copy of the struct, but it is only read, and the text is written through
            // its TextBox reference.
            TTextBoxMetaData l_textBoxMetaData = m_textBoxMetaDataArray[a_nTextBoxIndex];

            if (m_actionMode == ActionMode.Decreasing)
            {
                // Stepping below minValue wraps to maxValue minus the step, e.g. minutes 00 with a
                // step of 5 become 55, and seconds 00 with a step of 1 become 59.
                l_nPassedValue = int.Parse(l_textBoxMetaData.textBox.Text) - l_textBoxMetaData.actionStepSize;

                if (l_nPassedValue < l_textBoxMetaData.minValue)
                {
                    l_nPassedValue = l_textBoxMetaData.maxValue - l_textBoxMetaData.actionStepSize;

                    // At the minimum nothing wraps, so 0:00:00 stays as it is instead of turning
                    // into 0:00:59.
                    if (this.timeSpan == minTimeSpan)
                    {
                        return;
                    }
                    else if (isValueOverflowEnabled && this.timeSpan - getActionStepTimeSpan(a_nTextBoxIndex, l_textBoxMetaData.actionStepSize) < minTimeSpan)
                    {
                        this.timeSpan = minTimeSpan;
                        return;
                    }
                    else
                    {
                        modifyValueOfPreviousTextBox(a_nTextBoxIndex);
                    }
                }
            }
            else
            {
                // Stepping up wraps to minValue once maxValue is reached, which drops any
                // remainder, e.g. minutes 58 with a step of 5 reach 63 and become 00 with a carry
                // into hours, not 03.
                l_nPassedValue = int.Parse(l_textBoxMetaData.textBox.Text) + l_textBoxMetaData.actionStepSize;

                if (l_nPassedValue >= l_textBoxMetaData.maxValue)
                {
                    l_nPassedValue = l_textBoxMetaData.minValue;

                    // At the maximum nothing wraps. An overshoot without a wrap is clamped
                    // afterwards in modifyValue.
                    if (this.timeSpan == maxTimeSpan)
                    {
                        return;
                    }
                    else
                    {
                        modifyValueOfPreviousTextBox(a_nTextBoxIndex);
                    }
                }
            }

            // Fast repeat with a step of 1 snaps the field to the next multiple of 5 in the
            // stepping direction. It moves one unit at a time so that wrapping and carrying still
            // apply, e.g. seconds stepped up from 12 become 15, stepped down become 10, and
            // stepped up from 56 become 00 with a carried minute.
            if (a_bIsFasterAutomaticModeDetectionEnabled && m_automaticMode == AutomaticMode.Fast)
            {
                if (l_textBoxMetaData.actionStepSize == 1)
                {
                    while (l_nPassedValue % 5 != 0)
                    {
                        if (m_actionMode == ActionMode.Decreasing)
                        {
                            l_nPassedValue--;

                            if (l_nPassedValue < l_textBoxMetaData.minValue)
                            {
                                l_nPassedValue = l_textBoxMetaData.maxValue;

                                modifyValueOfPreviousTextBox(a_nTextBoxIndex);
                            }
                        }
                        else
                        {
                            l_nPassedValue++;

                            if (l_nPassedValue >= l_textBoxMetaData.maxValue)
                            {
                                l_nPassedValue = l_textBoxMetaData.minValue;

                                modifyValueOfPreviousTextBox(a_nTextBoxIndex);
                            }
                        }
                    }
                }
            }

            // The write fires TextChanged, which validates the field and may raise
            // TimeSpanChanged.
            l_textBoxMetaData.textBox.Text = (!string.IsNullOrEmpty(l_textBoxMetaData.formatString) ? l_nPassedValue.ToString(l_textBoxMetaData.formatString) : l_nPassedValue.ToString());
        }

        /// <summary>
        /// Returns the time span that one step of the given field stands for.
        /// </summary>
        private static TimeSpan getActionStepTimeSpan(int a_nTextBoxIndex, int a_nActionStepSize)
        {
            switch (a_nTextBoxIndex)
            {
                case DAYS_TEXT_BOX_INDEX:
                    return TimeSpan.FromDays(a_nActionStepSize);
                case HOURS_TEXT_BOX_INDEX:
                    return TimeSpan.FromHours(a_nActionStepSize);
                case MINUTES_TEXT_BOX_INDEX:
                    return TimeSpan.FromMinutes(a_nActionStepSize);
                // Any index other than 0 to 2 counts as seconds, e.g. index 3 with a step of 5
                // gives 5 seconds.
                default:
                    return TimeSpan.FromSeconds(a_nActionStepSize);
            }
        }

        private void m_timer_Tick(object a_sender, System.EventArgs a_eventArgs)
        {
            // Ticks come every 150 ms from the first step. In Off the handler waits until 350 ms
            // have passed, so ticks at about 150 and 300 ms do nothing, and the one at about 450
            // ms switches to Slow and steps. Slow steps on every tick and turns Fast after 2000
            // ms, unless stepping hours has cleared m_bIsFastModeEnabled.
            switch (m_automaticMode)
            {
                case AutomaticMode.Off:
                    if ((System.DateTime.Now - m_startDateTime).TotalMilliseconds >= 350.0)
                    {
                        m_automaticMode = AutomaticMode.Slow;
                    }
                    else
                    {
                        return;
                    }
                    break;
                case AutomaticMode.Slow:
                    if (m_bIsFastModeEnabled)
                    {
                        if ((System.DateTime.Now - m_startDateTime).TotalMilliseconds >= 2000.0)
                        {
                            m_automaticMode = AutomaticMode.Fast;
                        }
                    }
                    break;
            }

            modifyValue();
        }

        private void onPropertyChanged(string a_strPropertyName)
        {
            // Only the mode setter calls this.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(a_strPropertyName));
            }
        }
        
        private void onTimeSpanChanged()
        {
            // Nothing happens without subscribers or while the timeSpan setter writes. Outside a
            // hold, and in its first 350 ms, every call raises the event at once. Once repeating,
            // calls within 1000 ms of the last raised event only mark it pending for
            // stopAutomaticMode to flush.
            if (TimeSpanChanged != null && m_bIsTimeSpanChangedEventEnabled)
            {
                if (m_automaticMode != AutomaticMode.Off)
                {
                    if ((System.DateTime.Now - m_lastEventRaisingDateTime).TotalMilliseconds < 1000)
                    {
                        m_bIsTimeSpanChangedEventPending = true;
                        return;
                    }

                    m_lastEventRaisingDateTime = System.DateTime.Now;
                }

                m_bIsTimeSpanChangedEventPending = false;

                TimeSpanChanged(this, System.EventArgs.Empty);
            }
        }

        private void startAutomaticMode(ActionMode a_actionMode)
        {
            // The first step runs at once, so a single click or key press changes the value by one
            // step. The timer only adds the repeats.
            m_actionMode = a_actionMode;

            modifyValue();

            m_timer.Start();

            m_startDateTime = System.DateTime.Now;
        }

        private void stopAutomaticMode()
        {
            m_timer.Stop();

            // This also re-arms fast mode, which stepping hours turns off for one hold.
            m_actionMode         = ActionMode.Unknown;
            m_automaticMode      = AutomaticMode.Off;
            m_bIsFastModeEnabled = true;

            // Order matters: m_automaticMode is already Off, so the pending event is raised now
            // instead of being throttled again.
            if (m_bIsTimeSpanChangedEventPending)
            {
                onTimeSpanChanged();
            }
        }
        
        private void TextBox_Pasting(object a_sender, DataObjectPastingEventArgs a_dataObjectPastingEventArgs)
        {
            // Only the pasted text is checked, not the text it produces: it must parse as an
            // integer within the focused field's range, or the paste is cancelled. The result is
            // clamped later on TextChanged, e.g. pasting "9" after "2" in hours gives "29", which
            // becomes "23".
            int l_nValue;

            if (int.TryParse((string)a_dataObjectPastingEventArgs.DataObject.GetData(DataFormats.Text), out l_nValue))
            {
                if (m_ctrlDaysTextBox.IsFocused)
                {
                    if (l_nValue >= 0 && l_nValue <= 3000)
                    {
                        return;
                    }
                }
                else if (m_ctrlHoursTextBox.IsFocused)
                {
                    if (l_nValue >= 0 && l_nValue <= 23)
                    {
                        return;
                    }
                }
                else if (m_ctrlMinutesTextBox.IsFocused || m_ctrlSecondsTextBox.IsFocused)
                {
                    if (l_nValue >= 0 && l_nValue <= 59)
                    {
                        return;
                    }
                }
            }

            a_dataObjectPastingEventArgs.CancelCommand();
        }
        		
		private void TextBox_PreviewKeyDown(object a_sender, KeyEventArgs a_keyEventArgs)
        {
            // With keyboard input off, only Up, Down and Tab get through, so the value can still
            // be stepped and focus moved.
            if (!isKeyboardInputEnabled && a_keyEventArgs.Key != Key.Up && a_keyEventArgs.Key != Key.Down && a_keyEventArgs.Key != Key.Tab)
            {
                a_keyEventArgs.Handled = true;
                return;
            }

            // Space, Delete and Backspace are always swallowed, so these keys never clear or
            // shorten a field.
            if (a_keyEventArgs.Key == Key.Space || a_keyEventArgs.Key == Key.Delete || a_keyEventArgs.Key == Key.Back)
            {
                a_keyEventArgs.Handled = true;
                return;
            }

            // A held key repeats KeyDown. This flag makes a hold start stepping only once and
            // leaves the repeats to the timer.
            if (!m_bIsCursorPressed)
            {
                if (a_keyEventArgs.Key == Key.Up)
                {
                    m_bIsCursorPressed = true;

                    startAutomaticMode(ActionMode.Increasing);
                }
                else if (a_keyEventArgs.Key == Key.Down)
                {
                    m_bIsCursorPressed = true;

                    startAutomaticMode(ActionMode.Decreasing);
                }
            }
        }

        private void TextBox_PreviewKeyUp(object a_sender, KeyEventArgs a_keyEventArgs)
        {
            // Only releasing Up or Down ends the hold, but releasing any key clears the flag.
            if (a_keyEventArgs.Key == Key.Up || a_keyEventArgs.Key == Key.Down)
            {
                stopAutomaticMode();
            }

            m_bIsCursorPressed = false;
        }

        private void TextBox_PreviewTextInput(object a_sender, TextCompositionEventArgs a_textCompositionEventArgs)
        {
            int l_nValue;

            // Typed text is kept only if it parses as an integer, so digits pass and letters, "."
            // or a lone "-" are dropped.
            a_textCompositionEventArgs.Handled = !int.TryParse(a_textCompositionEventArgs.Text, out l_nValue);
        }

        private void upArrowSpinButton_PreviewMouseDown(object a_sender, MouseButtonEventArgs a_mouseButtonEventArgs)
        {
            if (a_mouseButtonEventArgs.ChangedButton == MouseButton.Right)
            {
                a_mouseButtonEventArgs.Handled = true;
                return;
            }

            startAutomaticMode(ActionMode.Increasing);
        }

        private void upArrowSpinButton_PreviewMouseUp(object a_sender, MouseButtonEventArgs a_mouseButtonEventArgs)
        {
            if (a_mouseButtonEventArgs.ChangedButton == MouseButton.Right)
            {
                a_mouseButtonEventArgs.Handled = true;
                return;
            }

            stopAutomaticMode();
        }

        private void UserControl_Loaded(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // TextChanged is wired here rather than in the constructor, so text set before loading
            // is not validated by these handlers.
            m_ctrlDaysTextBox.TextChanged    += new TextChangedEventHandler(m_ctrlDaysTextBox_TextChanged);
            m_ctrlHoursTextBox.TextChanged   += new TextChangedEventHandler(m_ctrlHoursTextBox_TextChanged);
            m_ctrlMinutesTextBox.TextChanged += new TextChangedEventHandler(m_ctrlMinutesTextBox_TextChanged);
            m_ctrlSecondsTextBox.TextChanged += new TextChangedEventHandler(m_ctrlSecondsTextBox_TextChanged);

            // maxValue is the exclusive wrap bound for stepping (24 for hours, 60 for minutes and
            // seconds), one above the highest value the TextChanged checks allow. Days use 3000 in
            // both places. The step sizes are read only here.
            m_textBoxMetaDataArray[DAYS_TEXT_BOX_INDEX]    = new TTextBoxMetaData { actionStepSize = daysActionStepSize,    formatString = string.Empty, maxValue = 3000, minValue = 0, textBox = m_ctrlDaysTextBox    };
            m_textBoxMetaDataArray[HOURS_TEXT_BOX_INDEX]   = new TTextBoxMetaData { actionStepSize = hoursActionStepSize,   formatString = "00",       maxValue = 24,   minValue = 0, textBox = m_ctrlHoursTextBox   };
            m_textBoxMetaDataArray[MINUTES_TEXT_BOX_INDEX] = new TTextBoxMetaData { actionStepSize = minutesActionStepSize, formatString = "00",       maxValue = 60,   minValue = 0, textBox = m_ctrlMinutesTextBox };
            m_textBoxMetaDataArray[SECONDS_TEXT_BOX_INDEX] = new TTextBoxMetaData { actionStepSize = secondsActionStepSize, formatString = "00",       maxValue = 60,   minValue = 0, textBox = m_ctrlSecondsTextBox };
        }

        private void validateChangedValue(TextBox a_ctrlTextBox, int a_nMinValue, int a_nMaxValue, string a_strFormatString)
        {
            int l_nValue;

            // Text of one character is not checked: a single digit lies within every range, and
            // skipping it lets a first digit stay unpadded while typing. Clamped text is written
            // in the field's format, and that write re-enters this method through TextChanged.
            if (!string.IsNullOrEmpty(a_ctrlTextBox.Text) && a_ctrlTextBox.Text.Length > 1 && int.TryParse(a_ctrlTextBox.Text, out l_nValue))
            {
                if (l_nValue < a_nMinValue)
                {
                    a_ctrlTextBox.Text = !string.IsNullOrEmpty(a_strFormatString) ? a_nMinValue.ToString(a_strFormatString) : a_nMinValue.ToString();
                }
                else if (l_nValue > a_nMaxValue)
                {
                    a_ctrlTextBox.Text = !string.IsNullOrEmpty(a_strFormatString) ? a_nMaxValue.ToString(a_strFormatString) : a_nMaxValue.ToString();
                }
            }

            // Called on every change, including each keystroke.
            onTimeSpanChanged();
        }

        #endregion

        #region Enumerations

        /// <summary>
        /// This is the repeat phase of a hold, advanced by m_timer_Tick: Off before 350 ms, Slow
        /// after that, and Fast, which snaps to multiples of 5, after 2000 ms.
        /// </summary>
        private enum AutomaticMode
        {
            /// <summary>
            /// No automatic mode.
            /// </summary>
            Off,
            
            /// <summary>
            /// Slow automatic mode.
            /// </summary>
            Slow,

            /// <summary>
            /// Fast automatic mode.
            /// </summary>
            Fast
        }

        /// <summary>
        /// This is the direction of the current hold. Unknown between holds makes
        /// modifyValueOfTextBox do nothing.
        /// </summary>
        private enum ActionMode
        {
            Decreasing,
            Increasing,
            Unknown
        }

        #endregion

        public CTimeBox()
        {
            InitializeComponent();

            isKeyboardInputEnabled = true;

            // Bindings in the control's markup that have no explicit source resolve against the
            // control's own properties.
            DataContext = this;

            // The timer uses the control's dispatcher, so ticks run on the UI thread alongside the
            // input handlers.
            m_timer          = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher);
            m_timer.Interval = new TimeSpan(0, 0, 0, 0, 150);
            m_timer.Tick += new System.EventHandler(m_timer_Tick);

            DataObject.AddPastingHandler(m_ctrlDaysTextBox,    TextBox_Pasting);
            DataObject.AddPastingHandler(m_ctrlHoursTextBox,   TextBox_Pasting);
            DataObject.AddPastingHandler(m_ctrlMinutesTextBox, TextBox_Pasting);
            DataObject.AddPastingHandler(m_ctrlSecondsTextBox, TextBox_Pasting);

            // Preview (tunnelling) events are used so these handlers run before the buttons' own
            // mouse handling.
            m_ctrlSpinButtons.downArrowButton.PreviewMouseDown += new MouseButtonEventHandler(downArrowSpinButton_PreviewMouseDown);
            m_ctrlSpinButtons.downArrowButton.PreviewMouseUp   += new MouseButtonEventHandler(downArrowSpinButton_PreviewMouseUp);
            m_ctrlSpinButtons.upArrowButton.PreviewMouseDown   += new MouseButtonEventHandler(upArrowSpinButton_PreviewMouseDown);
            m_ctrlSpinButtons.upArrowButton.PreviewMouseUp     += new MouseButtonEventHandler(upArrowSpinButton_PreviewMouseUp);
        }

        private ActionMode m_actionMode = ActionMode.Unknown;
        private AutomaticMode m_automaticMode;
        private bool m_bIsCursorPressed;
        private bool m_bIsTimeSpanChangedEventEnabled = true;
        private bool m_bIsFastModeEnabled = true;
        private bool m_bIsTimeSpanChangedEventPending;
        /// <summary>
        /// This starts at MinValue so the first throttled event of a hold is raised at once.
        /// </summary>
        private System.DateTime m_lastEventRaisingDateTime = System.DateTime.MinValue;
        /// <summary>
        /// 259,200,000 seconds is 3000 days, the limit of the days field.
        /// </summary>
        private TimeSpan m_maxTimeSpan = TimeSpan.FromSeconds(259200000.0);
        private TimeSpan m_minTimeSpan = TimeSpan.FromSeconds(0.0);
        /// <summary>
        /// This is the start of the current hold; m_timer_Tick measures the 350 ms and 2000 ms
        /// thresholds from it.
        /// </summary>
        private System.DateTime m_startDateTime = System.DateTime.MinValue;
        /// <summary>
        /// Indexed by the *_TEXT_BOX_INDEX constants. The entries stay empty until
        /// UserControl_Loaded fills them.
        /// </summary>
        private TTextBoxMetaData[] m_textBoxMetaDataArray = new TTextBoxMetaData[4];
        private DispatcherTimer m_timer;
    }
}
