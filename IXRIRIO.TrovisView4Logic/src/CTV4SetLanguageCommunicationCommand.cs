/*
 * Switches the language as a communication step: the language manager is set first, then the
 * communication thread gets the same string. The constructor fixes command none, no callback, no
 * arguments and final step true.
 */
using System;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.TrovisView4Logic
{
    class CTV4SetLanguageCommunicationCommand : CTV4BaseCommunicationCommand
    {
        private String m_strLanguage;

        /// <summary>
        /// as final step is always true!
        /// </summary>
        public CTV4SetLanguageCommunicationCommand(String a_strLanguage)
            : base(null, TCommunicationCommand.none, null, true, null)
        {
            m_strLanguage = a_strLanguage;
        }



        internal override bool execute(out bool a_bVersionConverted, out bool a_bRequeue)
        {
            a_bVersionConverted = false;
            a_bRequeue = false;
            CTV4LanguageManager.languageManager.setLanguage(m_strLanguage);
            communicationThread.threadSetLanguage(m_strLanguage);
            return false;
        }
    }
}
