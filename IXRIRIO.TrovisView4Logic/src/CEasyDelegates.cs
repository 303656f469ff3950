/*
 * Defines the command base type used by the easy communication layer and the argument object that
 * carries an item identifier and its error text to error event subscribers.
 */
using System;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// A subclass does its work in executeCommand against the given ISdcBaseGUI, while
    /// getErrorText, getErrorItem and reportResults expose the outcome.
    /// </summary>
    internal abstract class CEasyCommunicationCommand
    {
        public abstract void executeCommand(ISdcBaseGUI a_sdcBaseGUI);
        public abstract string getErrorText();
        public abstract void reportResults();
        public abstract string getErrorItem();
    }

    /// <summary>
    /// Error event args for easy communication adapter
    /// </summary>
    public class CErrorEventArg : EventArgs, IErrorEventArg 
    {
        private string m_strError;
        private string m_strItem;

        internal CErrorEventArg(string a_strItem, string a_strError)
        {
            m_strItem = a_strItem;
            m_strError = a_strError;
        }

        /// <summary>
        /// Error string
        /// </summary>
        public string error
        {
            get { return m_strError; }
        }

        /// <summary>
        /// Item identifier
        /// </summary>
        public string item
        {
            get { return m_strItem; }
        }
    }
}
