namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// A factory for creation of GUI elements.
	/// Creates the UI elements from the object model.
	/// </summary>
	public interface IGUIElementFactory
	{
		/// <summary>
		/// Creates the horizontal scroll bar.
		/// </summary>
		/// <returns></returns>
		CScrollBar createHorizontalScrollBar();
		/// <summary>
		/// Creates the vertical scroll bar.
		/// </summary>
		/// <returns></returns>
		CScrollBar createVerticalScrollBar();
		/// <summary>
		/// Creates the check box.
		/// </summary>
		/// <returns></returns>
		CCheckBox createCheckBox();
		/// <summary>
		/// Creates the combo box.
		/// </summary>
		/// <returns></returns>
		CComboBox createComboBox(IItemGenerator a_itemGenerator);
		/// <summary>
		/// Creates the text box.
		/// </summary>
		/// <returns></returns>
		CTextBox createTextBox();
		/// <summary>
		/// Creates the button.
		/// </summary>
		/// <returns></returns>
		CButton createButton();
		/// <summary>
		/// Creates the toggle button.
		/// </summary>
		/// <returns></returns>
		CToggleButton createToggleButton();
		/// <summary>
		/// Creates the radio button.
		/// </summary>
		/// <returns></returns>
		CRadioButton createRadioButton();
		/// <summary>
		/// Creates the image source element.
		/// </summary>
		/// <returns></returns>
		CImageSource createImageSource(System.String a_strImageName);
		/// <summary>
		/// Creates the dispatcher timer.
		/// </summary>
		/// <returns></returns>
		IDispatcherTimer createDispatcherTimer();
		/// <summary>
		/// Creates the cursor.
		/// </summary>
		CCursor createCursor(System.String a_strCursorName);
	}
}
