/*
 * Builds a toolbar button that shows a search icon and keeps its texts translated into the
 * database language. This class only owns the control. The text item attaches the click handler
 * and switches IsEnabled on and off. setDatabase subscribes to language changes and runs the
 * handler once, so the first translation happens without waiting for an event.
 */
using System;
using System.ComponentModel;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.SearchAddOn
{
	/// <summary>
	/// This is the toolbar button that starts the search.
	/// </summary>
	public class CSearchAddOnButtonToolbarItem : IAddOnToolBarItem, System.ComponentModel.INotifyPropertyChanged
	{
		#region Private variables.

		private FrameworkElement m_frameworkElement;
		private IBaseDatabase m_database;
        /// <summary>
        /// Texts come from the same language file that the text item uses.
        /// </summary>
        private CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("SearchAddOnLanguages.xml");

        #endregion

        #region Constructor.

        public CSearchAddOnButtonToolbarItem()
        {
            Button button = new Button();
            button.Name = "m_ctrlSearchButton";
            // The image dictionary is set as the button's own Resources, so the FindResource call
            // below finds "searchImage" by looking up from the button.
            button.Resources = new ResourceDictionary() { Source = new Uri(@"pack://application:,,,/SearchAddOn;Component/images/Search.xaml") };
            Image searchImage = new Image();
            // Because of the "as" cast, Source becomes null if that resource is not an
            // ImageSource.
            searchImage.Source = button.FindResource("searchImage") as System.Windows.Media.ImageSource;
            searchImage.Height = 18;
            searchImage.Width = 18;
            searchImage.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            button.Content = searchImage;
			// The same element is returned by toolBarItem, passed to translateControl, and cast to
			// Button by the text item.
			m_frameworkElement = button;
        }

        #endregion


        #region Interface IAddOnToolBarItem.
		public string toolBarName
		{
			get
			{
				// This matches the text item's toolBarName.
				return "m_ctrlSearchToolBar";
			}
		}

		public string toolBarTitle
		{

			get
			{
                return m_rm.getString("strToolBarTitle");
			}
		}

		public string nextName
		{
			get
			{
                return null;
			}
		}

		public int nextOffset
		{
			get
			{
                return 0;
			}
		}

        public int order
        {
            get
            {
                // The text box reports 100.
                return 101;
            }
        }



		public System.Object toolBarItem
		{
			get
			{
				return m_frameworkElement;
			}
		}


		#endregion

		public event PropertyChangedEventHandler PropertyChanged;

		internal void setDatabase(IBaseDatabase p_database)
		{

			m_database = p_database;
			m_database.languageChangedEvent += new EventHandler(m_database_languageChangedEvent);

			// Calling the handler directly applies the current language at once.
			m_database_languageChangedEvent(null, EventArgs.Empty);
		}

		private void m_database_languageChangedEvent(object sender, EventArgs e)
		{

            m_rm.setLanguage(m_database.language);
            m_rm.translateControl(m_frameworkElement);
			// toolBarTitle is read from the resource manager, so bound listeners are told to read
			// it again after the language changes.
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("toolBarTitle"));
		}

	}
}
