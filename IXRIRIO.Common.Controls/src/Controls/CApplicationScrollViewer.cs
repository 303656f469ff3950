using System;
using System.Windows;
using System.Windows.Controls;


namespace IXRIRIO.Common.Controls
{
	///<summary>
	/// This scroll viewer automatically displays the appropiate scrollbars. 
	/// When the Size of the viewer is smaller than the MinHeight/MinWidth of
	/// the content, a proper scrollbar is added automatically.
	/// When the size of the viewer is larger than the MinHeight/MinWidth, those
	/// scrollbars are hidden.
	///</summary>
	///
	public class CApplicationScrollViewer : ScrollViewer
	{
		#region construction and initialization

		/// <summary>
		///     Constructor
		/// </summary>
		/// <param name="a_content"> Content to display inside </param>
		public CApplicationScrollViewer(FrameworkElement a_content)
			: this( a_content, 640, 480 )
		{	
		}

		/// <summary>
		///     Constructor
		/// </summary>
		/// <param name="a_content"> Content to display inside </param>
		/// <param name="a_dMinWidth"> Minimum width </param>
		/// <param name="a_dMinHeight"> Minimum height </param>
		public CApplicationScrollViewer(FrameworkElement a_content, double a_dMinWidth, double a_dMinHeight)
		{
			// The content is needed because its minimum sizes are read on every resize.
			if(a_content == null)
			{
				throw new ArgumentNullException("The content may not be null!");
			}
			m_ctrlContent = a_content;

			// The minimums are only raised, never lowered, so larger values already on the content
			// are kept.
			if(m_ctrlContent.MinHeight < a_dMinHeight)
			{
				m_ctrlContent.MinHeight = a_dMinHeight;
			}

			if(m_ctrlContent.MinWidth < a_dMinWidth)
			{
				m_ctrlContent.MinWidth = a_dMinWidth;
			}

			// Scrollbars start disabled; only the size handler turns them on.
			HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
			VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
			// Subscribed before the content is set, so the first layout pass already sets the
			// scrollbars.
			SizeChanged += CApplicationScrollViewer_SizeChanged;

			Content = m_ctrlContent;
		}

		#endregion	construction and initialization

		#region event handler

		/// <summary>
		/// A scrollbar is allowed only while the viewer is no larger than the content's minimum in
		/// that direction.
		/// </summary>
		private void CApplicationScrollViewer_SizeChanged(object a_sender, SizeChangedEventArgs a_sizeChangedEventArgs)
		{
			// change visibility
			HorizontalScrollBarVisibility = a_sizeChangedEventArgs.NewSize.Width <= m_ctrlContent.MinWidth
			                                ? ScrollBarVisibility.Auto
			                                : ScrollBarVisibility.Disabled;
			VerticalScrollBarVisibility = a_sizeChangedEventArgs.NewSize.Height <= m_ctrlContent.MinHeight
			                              ? ScrollBarVisibility.Auto
			                              : ScrollBarVisibility.Disabled;

			// Only when the window stops being small scroll to ensure correct display
			if(HorizontalScrollBarVisibility == ScrollBarVisibility.Auto)
			{
				// Scrolls only on the change from large to small, so the reader's position is kept
				// while the viewer stays small.
				if(a_sizeChangedEventArgs.PreviousSize.Width > m_ctrlContent.MinWidth)
				{
					ScrollToLeftEnd();
				}
			}

			if(VerticalScrollBarVisibility == ScrollBarVisibility.Auto)
			{
				// Same rule vertically: for example going from 600 to 400 with a minimum of 480
				// scrolls to the top once.
				if(a_sizeChangedEventArgs.PreviousSize.Height > m_ctrlContent.MinHeight)
				{
					ScrollToTop();
				}
			}
		}
		#endregion event handler

		#region private variables

		/// <summary>
		/// The content passed at construction, whose minimum sizes drive the scrollbar visibility.
		/// </summary>
		private FrameworkElement m_ctrlContent;

		#endregion private variables
	}
}
