/*
 * Wraps a media element with play and pause buttons and a position slider. A dispatcher timer
 * copies the playback position into the slider. m_bInTimerTick marks those code-driven slider
 * changes so that the ValueChanged handler seeks only when the user moves the slider. The state
 * property is the single place that swaps which of the play and pause buttons is visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace IXRIRIO.TWizard
{
    /// <summary/>
    public partial class CMediaPlayer : UserControl
    {
        /// <summary/>
        public CMediaPlayer()
        {
            InitializeComponent();

            // A 250 ms interval on this control's own dispatcher, so each tick runs on the same
            // thread as the button and slider handlers.
            m_timer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 250), DispatcherPriority.Normal, timer_tick, Dispatcher);            
        }

        private void timer_tick(object sender, EventArgs a_args)
        {
            m_bInTimerTick = true;
            m_ctrlSlider.Value = m_ctrlMediaElement.Position.TotalSeconds;
            m_bInTimerTick = false;
        }

        /// <summary/>
        public void openFile(string a_strFilename)
        {
            m_ctrlMediaElement.Source = new Uri(a_strFilename, UriKind.Absolute);
            m_ctrlMediaElement.Play();
            // m_state starts as Paused, so this assignment swaps the buttons to show Pause.
            state = TState.Playing;
        }

        private enum TState
        {
            Playing,
            Paused
        }
        private TState state
        {
            get
            {
                return m_state;
            }
            set
            {
                // Button visibility changes only on an actual state change; assigning the current
                // state does nothing.
                if (m_state != value)
                {
                    m_state = value;

                    if (m_state == TState.Paused)
                    {
                        m_ctrlPlayButton.Visibility = Visibility.Visible;
                        m_ctrlPauseButton.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        m_ctrlPlayButton.Visibility = Visibility.Collapsed;
                        m_ctrlPauseButton.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        private void m_ctrlMediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            state = TState.Paused;
            m_ctrlMediaElement.Visibility = Visibility.Collapsed;
            m_ctrlErrorText.Text = e.ErrorException.Message;
            m_ctrlErrorText.Visibility = Visibility.Visible;
            // After a failure, Play is dimmed and the slider disabled, and the error message is
            // shown where the video was.
            m_ctrlPlayButton.Opacity = 0.5;
            m_ctrlSlider.IsEnabled = false;
        }

        private void m_ctrlMediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            m_bInTimerTick = true;
            // The slider range is the clip length in seconds, for example 0 to 90.5 for a
            // 90.5-second clip; the flag keeps the reset to 0 from triggering a seek.
            m_ctrlSlider.Maximum = m_ctrlMediaElement.NaturalDuration.TimeSpan.TotalSeconds;
            m_ctrlSlider.Value = 0;
            m_bInTimerTick = false;
        }

        private void m_ctrlSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (m_bInTimerTick)
                return;

            // A user seek pauses playback, so the clip stays at the chosen point until Play is
            // pressed.
            m_ctrlMediaElement.Pause();
            state = TState.Paused;
            m_ctrlMediaElement.Position = TimeSpan.FromSeconds(m_ctrlSlider.Value);
        }

        private void m_ctrlPauseButton_Click(object sender, RoutedEventArgs e)
        {
            m_ctrlMediaElement.Pause();
            state = TState.Paused;
        }

        private void m_ctrlPlayButton_Click(object sender, RoutedEventArgs e)
        {
            // At the end of the clip Play rewinds to 0 so playback restarts; HasTimeSpan is
            // checked first because only a duration with a time span can be compared with
            // Position.
            if (m_ctrlMediaElement.NaturalDuration.HasTimeSpan && m_ctrlMediaElement.Position == m_ctrlMediaElement.NaturalDuration.TimeSpan)
                m_ctrlMediaElement.Position = new TimeSpan(0, 0, 0);

            m_ctrlMediaElement.Play();
            state = TState.Playing;
        }

        private void m_ctrlMediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Shows Play again at the end, leaving Position at the clip length so the next Play
            // rewinds.
            state = TState.Paused;
        }

        #region Member Variables
        private TState m_state = TState.Paused;
        private DispatcherTimer m_timer;

        private bool m_bInTimerTick = false;
        #endregion
    }
}
