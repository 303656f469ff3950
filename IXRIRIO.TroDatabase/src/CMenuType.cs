/*
 * Holds five menu-type flags, converts them to and from a pipe-separated token string, and rejects
 * flag combinations that don't fit together. Each property setter runs its check method only when
 * switching a flag on, so clearing a flag always succeeds, while setting one fails if a flag it
 * excludes is already set. parse clears every flag and then goes through the same setters, so text
 * input follows the same rules, and ToString's output parses back to the same flags.
 */
using System;

namespace IXRIRIO.TroDatabase
{
    public struct CMenuType
    {
        bool m_bSeparator;
        bool m_bDevice;
        bool m_bTitle;
        bool m_bCheckVersion;
        bool m_bButton;

        public bool separator
        {
            get { return m_bSeparator; }
            set
            {
                // Only switching a flag on is checked; the other four setters follow the same
                // pattern.
                if (value)
                {
                    if (!checkSeparator())
                        throw new System.Exception("Flag darf so nicht kombiniert werden!");
                }
                m_bSeparator = value;
            }
        }

        public bool device
        {
            get { return m_bDevice; }
            set
            {
                if (value)
                {
                    if (!checkDevice())
                        throw new System.Exception("Flag darf so nicht kombiniert werden!");
                }
                m_bDevice = value;
            }
        }

        public bool title
        {
            get { return m_bTitle; }
            set
            {
                if (value)
                {
                    if (!checkTitle())
                        throw new System.Exception("Flag darf so nicht kombiniert werden!");
                }
                m_bTitle = value;
            }
        }

        public bool checkVersion
        {
            get { return m_bCheckVersion; }
            set
            {
                if (value)
                {
                    if (!checkCheckVersion())
                        throw new System.Exception("Flag darf so nicht kombiniert werden!");
                }
                m_bCheckVersion = value;
            }
        }

        public bool button
        {
            get { return m_bButton; }
            set
            {
                if (value)
                {
                    if (!checkButton())
                        throw new System.Exception("Flag darf so nicht kombiniert werden!");
                }
                m_bButton = value;
            }
        }

        /// <summary>
        /// Separator must stand alone and is rejected when any other flag is set; the title check
        /// works the same way.
        /// </summary>
        public bool checkSeparator()
        {
            if (m_bDevice)
                return false;
            if (m_bTitle)
                return false;
            if (m_bCheckVersion)
                return false;
            if (m_bButton)
                return false;
            return true;
        }

        /// <summary>
        /// Device excludes separator, title and checkVersion but allows button; each exclusion is
        /// mirrored in the other flag's check.
        /// </summary>
        public bool checkDevice()
        {
            if (m_bSeparator)
                return false;
            if (m_bTitle)
                return false;
            if (m_bCheckVersion)
                return false;
            return true;
        }

        public bool checkTitle()
        {
            if (m_bSeparator)
                return false;
            if (m_bDevice)
                return false;
            if (m_bButton)
                return false;
            if (m_bCheckVersion)
                return false;
            return true;
        }

        public bool checkCheckVersion()
        {
            if (m_bSeparator)
                return false;
            if (m_bTitle)
                return false;
            if (m_bDevice)
                return false;
            return true;
        }

        /// <summary>
        /// Button rejects only separator and title, so device with button and checkVersion with
        /// button are the only valid pairs; e.g. setting checkVersion while device is set throws.
        /// </summary>
        public bool checkButton()
        {
            if (m_bSeparator)
                return false;
            if (m_bTitle)
                return false;
            return true;
        }

        public override string ToString()
        {
            string strReturn = "";
            if (m_bSeparator)
                strReturn += "|MT_SEPARATOR";
            if (m_bDevice)
                strReturn += "|MT_DEVICE";
            if (m_bTitle)
                strReturn += "|MT_TITLE";
            if (m_bCheckVersion)
                strReturn += "|MT_CHECKVERSION";
            if (m_bButton)
                strReturn += "|MT_BUTTON";
            // Each set flag is appended with a leading pipe, in field order, and then the first
            // character is dropped, e.g. "|MT_DEVICE|MT_BUTTON" becomes "MT_DEVICE|MT_BUTTON";
            // with no flags set the result is the empty string.
            if (strReturn.Length > 0)
                strReturn = strReturn.Substring(1);
            return strReturn;
        }

        public void parse(string a_strToken)
        {
            // Clearing first makes the result depend only on this string and keeps stale flags out
            // of the checks; if a later token throws, the flags set so far remain.
            m_bSeparator = false;
            m_bDevice = false;
            m_bTitle = false;
            m_bCheckVersion = false;
            m_bButton = false;
            foreach (string strCurrent in a_strToken.Split('|'))
            {
                switch (strCurrent)
                {
                    // Empty pieces from leading, trailing or doubled pipes are skipped, and NORMAL
                    // adds nothing, so "" or "NORMAL" leave all flags false.
                    case "":
                        continue;
                    case "NORMAL":
                    case "_NORMAL":
                        continue;
                    case "MT_SEPARATOR":
                    case "SEPARATOR":
                    case "_SEPARATOR":
                        // The setter applies the combination checks, so e.g.
                        // "MT_SEPARATOR|MT_BUTTON" throws at the button token.
                        separator = true;
                        continue;
                    case "MT_DEVICE":
                    case "DEVICE":
                    case "_DEVICE":
                        device = true;
                        continue;
                    // Title, checkVersion and button accept only the MT_ form.
                    case "MT_TITLE":
                        title = true;
                        continue;
                    case "MT_CHECKVERSION":
                        checkVersion = true;
                        continue;
                    case "MT_BUTTON":
                        button = true;
                        continue;
                    default:
                        {
                            // Matching is exact and case-sensitive, so padded or differently cased
                            // tokens also end up here.
                            throw new System.Exception("Unbekanntes Tolken: " + strCurrent);
                        }
                }
            }
        }
    }
}
