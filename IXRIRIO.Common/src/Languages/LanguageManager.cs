using IXRIRIO.BaseResourceManager;
using System;
using System.Collections.Generic;

namespace IXRIRIO.Common.Languages
{
    /// <summary>
    /// Holds the process-wide current language and one resource manager per language file name, and
    /// notifies subscribers when the language changes.
    /// </summary>
    public static class LanguageManager
    {
        #region Fields

        /// <summary>
        /// Starts as "eng", so a new resource manager normally takes this language rather than
        /// setting its own.
        /// </summary>
        private static string m_currentThreeLetterIsoLanguageName = "eng";


        private static EventHandler m_languageChangedEventHandler;

        /// <summary>
        /// For syncro access
        /// </summary>
        private static object m_languageLock = new object();

        /// <summary>
        /// The language resource managers
        /// </summary>
        private static Dictionary<string, CBaseLanguageResourceManager> m_languageResourceManagersByLanguageFileName =
            new Dictionary<string, CBaseLanguageResourceManager>();

        #endregion Fields

        #region Events

        /// <summary>
        /// Raised before the language dictionaries are updated on a language change.
        /// </summary>
        public static event EventHandler BeforeLanguageDictionariesUpdate;

        /// <summary>
        /// Event from the current language has been changed
        /// </summary>
        public static event EventHandler LanguageChanged
        {
            add
            {
                // The new handler is called at once while the lock is held, so it must not block
                // on another thread that needs this lock.
                lock (m_languageLock)
                {
                    // add the handler to this event
                    m_languageChangedEventHandler += value;

                    // call this event handler to give the new subscriber the current language
                    value(null, EventArgs.Empty);
                }
            }
            remove
            {
                lock (m_languageLock)
                {
                    m_languageChangedEventHandler -= value;
                }
            }
        }

        /// <summary>
        /// Event from the current language will be changing
        /// </summary>
        public static event EventHandler LanguageChanging;

        #endregion Events

        #region Properties

        /// <summary>
        /// The current language with 3 letter ISO name
        /// </summary>
        public static string CurrentThreeLetterIsoLanguageName
        {
            get
            {
                return m_currentThreeLetterIsoLanguageName;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the resource manager for a given language file
        /// </summary>
        /// <param name="a_languageFileName">The language file name</param>
        /// <returns>The resource manager</returns>
        public static CBaseLanguageResourceManager GetLanguageResourceManager(string a_languageFileName)
        {
            lock (m_languageLock)
            {
                // Returns one shared resource manager per file name, created on first request and
                // reused afterwards.
                if (m_languageResourceManagersByLanguageFileName.ContainsKey(a_languageFileName))
                {
                    return m_languageResourceManagersByLanguageFileName[a_languageFileName];
                }
                else
                {
                    CBaseLanguageResourceManager newLanguageResourceManager =
                        new CBaseLanguageResourceManager(a_languageFileName);
                    if (!String.IsNullOrEmpty(CurrentThreeLetterIsoLanguageName))
                    {
                        newLanguageResourceManager.setLanguage(CurrentThreeLetterIsoLanguageName);
                    }
                    else
                    {
                        // Only reached if the current name is empty, which SetLanguage never
                        // allows; then the manager's own language becomes the current one.
                        SetLanguage(newLanguageResourceManager.getLanguage());
                    }

                    m_languageResourceManagersByLanguageFileName.Add(a_languageFileName,
                        newLanguageResourceManager);
                    return newLanguageResourceManager;
                }
            }
        }

        /// <summary>
        /// Sets the current language by three letter ISO name
        /// </summary>
        /// <param name="a_threeLetterIsoLanguageName">The three letter ISO name</param>
        public static void SetLanguage(string a_threeLetterIsoLanguageName)
        {
            if (String.IsNullOrEmpty(a_threeLetterIsoLanguageName))
            {
                throw new ArgumentNullException("The language name may not be null or empty");
            }
            // Names are compared in lower case, so "ENG" and "eng" are the same language and no
            // event is raised.
            a_threeLetterIsoLanguageName = a_threeLetterIsoLanguageName.ToLower();
            if (a_threeLetterIsoLanguageName == CurrentThreeLetterIsoLanguageName)
            {
                return;
            }
            // Listeners of LanguageChanging still see the old language in
            // CurrentThreeLetterIsoLanguageName.
            if (LanguageChanging != null)
            {
                LanguageChanging(null, EventArgs.Empty);
            }
            m_currentThreeLetterIsoLanguageName = a_threeLetterIsoLanguageName;

            // This runs after the new name is stored but before the resource managers switch, so
            // handlers see the new name with the old dictionaries.
            if (BeforeLanguageDictionariesUpdate != null)
            {
                BeforeLanguageDictionariesUpdate(null, EventArgs.Empty);
            }

            lock (m_languageLock)
            {
                if (m_languageResourceManagersByLanguageFileName.Values.Count > 0)
                {
                    // The dictionary is read here under the lock, so this loop cannot overlap with
                    // GetLanguageResourceManager adding a manager.
                    foreach (CBaseLanguageResourceManager languageResourceManager in
                        m_languageResourceManagersByLanguageFileName.Values)
                    {
                        languageResourceManager.setLanguage(CurrentThreeLetterIsoLanguageName);
                    }
                }
            }

            EventHandler languageChangedEventHandler;
            // The delegate is copied under the lock and invoked outside it, so handlers may
            // subscribe or unsubscribe without blocking.
            lock (m_languageLock)
            {
                languageChangedEventHandler = m_languageChangedEventHandler;
            }
            
            if (languageChangedEventHandler != null)
            {
                languageChangedEventHandler(null, EventArgs.Empty);
            }
        }
        #endregion Methods
    }
}
