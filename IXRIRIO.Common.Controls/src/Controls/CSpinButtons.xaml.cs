using System.Windows.Controls;


namespace IXRIRIO.Common.Controls
{
	///	<summary>
	///		Shows spin buttons (up and down button) for controls where the value can be increased or decreased.
	///	</summary>
	public partial class CSpinButtons : UserControl
	{
		#region construction
		/// <summary>
		/// The buttons come from XAML and have no handlers here; callers attach them through the
		/// properties.
		/// </summary>
		public CSpinButtons()
		{
			InitializeComponent();
		}
		#endregion // construction
		
		#region public properties
		/// <summary>
		///		Provides access to the down arrow button.
		/// </summary>
		public Button downArrowButton
		{
			// Exposes the named XAML button so that callers can attach click handlers.
			get
			{
				return m_ctrlDownArrowButton;
			}
		} // downArrowButton [property]
		
		/// <summary>
		///		Provides access to the up arrow button.
		/// </summary>
		public Button upArrowButton
		{
			get
			{
				return m_ctrlUpArrowButton;
			}
		} // upArrowButton [property]
		#endregion // public properties
	}
}
