using System;
using System.ComponentModel;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.Common.Languages
{
    /// <summary cref="LanguageResourceManagerStrings">
    /// This class provides all strings of the passed language resource manager with help of the indexer ([]). This indexer returns a specific string (which should not be NULL) according to the LanguageResourceManager's currently active language. If no string exists for the requested specific key the indexer will return a not-NULL string indicating that the string is missing. Indexing one of those "missing" strings makes it possible to localize them for users if they do not know of the messageBox()-method. It is not recommended to use these "missing" strings in the program code! But they are useful to give feedback to the programmer at design time.
    /// Presets for the localization it is not recommended to directly create an instance of the class LanguageResourceManagerStrings. There exist with help of the extension pattern inheriting classes which directly indexes the resource files of the Browser or the IXRIRIO PE system.
    /// </summary>
    public class LanguageResourceManagerStrings : INotifyPropertyChanged
    {
        /// <summary>
        /// Must stay equal to the IndexerName below, so the change event names the indexer and
        /// bound views re-read every key.
        /// </summary>
        public const string LANGUAGE_STRING = "LanguageString";

        private CBaseLanguageResourceManager m_languageResourceManager;

        public LanguageResourceManagerStrings(CBaseLanguageResourceManager a_languageResourceManager)
        {
            // Checked before subscribing, because the subscription below would fail on null.
            m_languageResourceManager = a_languageResourceManager ?? throw new ArgumentNullException("The language resource manager may not be null!");

            // One notification covers all keys at once. The handler captures this instance, so the
            // manager's event keeps it reachable while the manager lives.
            m_languageResourceManager.languageChangedEvent += (object sender, System.EventArgs e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(LANGUAGE_STRING));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /** @brief Returns a string. If you enumerate the class you get a string in the currently selected language. Moreover with help of the indexer your can receive a specific string in the currently selected language. 
	    @param (string a_key) The identifier of the string.
	    @return (string) The string. It contains only "?" if the specific key does not exist.
	    @since Version 0.2.0 */
        [System.Runtime.CompilerServices.IndexerName("LanguageString")]
        public string this[string a_key]
        {
            get
            {
                // Resolved anew on each call, so the text follows the manager's currently active
                // language.
                return m_languageResourceManager.getString(a_key);
            }
        }
    }
}
