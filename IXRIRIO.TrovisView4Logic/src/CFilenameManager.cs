/*
 * Builds the document file name from a user format string and keeps it current. init reads the
 * stored format and the enabled flag, subscribes to the file-name parameters and computes a first
 * name. Each later parameter change recomputes the name unless the database action includes WRITE.
 * getFormattedString expands the placeholders and getFilename appends the extension.
 * updateFilename stores the result on the application control manager only while the feature is
 * enabled.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using System;
using System.Globalization;

namespace IXRIRIO.TrovisView4Logic
{
    public class CFilenameManager
    {
        public bool isEnabled
        {
            get
            {
                return m_bEnabled;
            }
            set
            {
                m_bEnabled = value;
                // Persisting through the provider keeps the setting for the next init, which reads
                // it back.
                CTV4ApplicationControlManager.provider.setIsFilenameFormatEnabled(m_applicationControlManager.database, m_bEnabled);
            }
        }


        public void init(CTV4ApplicationControlManager a_applicationControlManager)
        {
            m_applicationControlManager = a_applicationControlManager;
            // Detaches the handlers from the previous parameter set, so calling init again leaves
            // no stale or duplicate subscriptions.
            if (m_fileNameParameters != null)
            {
                foreach (var param in m_fileNameParameters)
                {
                    param.parameterValueChangedEvent -= parameter_parameterValueChangedEvent;
                }
                m_fileNameParameters = null;
            }
            m_strFormatString = CTV4ApplicationControlManager.provider.getFilenameFormatString(m_applicationControlManager.database);
            m_fileNameParameters = m_applicationControlManager.database.currentMainTable.fileNameParameters;
            m_bEnabled = CTV4ApplicationControlManager.provider.getIsFilenameFormatEnabled(m_applicationControlManager.database);
            // An empty or missing format forces the feature off, whatever the stored flag says.
            if (String.IsNullOrEmpty(m_strFormatString))
            {
                m_bEnabled = false;
            }
            foreach (var param in m_fileNameParameters)
            {
                param.parameterValueChangedEvent += parameter_parameterValueChangedEvent;
            }
            updateFilenameIfRequired();


        }

        private void parameter_parameterValueChangedEvent(IBaseParameter a_sender, EventArgs a_args)
        {
            updateFilenameIfRequired();
        }

        private void updateFilenameIfRequired()
        {
            // Skips recomputing while the database action includes the WRITE flag, so parameter
            // changes in that state do not rename the file.
            if ((m_applicationControlManager.database.tv4Action & TTV4Action.WRITE)== TTV4Action.WRITE)
            {
                return;
            }
            updateFilename();
        }

        public void setFormatString(string a_strFormatString)
        {
            CTV4ApplicationControlManager.provider.setFilenameFormatString(m_applicationControlManager.database, a_strFormatString);
            m_strFormatString = a_strFormatString;
        }

        public string getFormatString()
        {
            return m_strFormatString;
        }

        public void updateFilename()
        {
            if (!m_bEnabled)
            {
                return;
            }
            m_applicationControlManager.fileName = getFilename(m_strFormatString);
        }

        public string getFilename(string a_strFormatString)
        {
            string strFilename = getFormattedString(a_strFormatString, new CFilenameInvalidStringTransformation());
            if (BetaVersionAttribute.isNightlyBuildAppDomain())
            {
                strFilename += ".tro";
            }
            else
            {
                // Outside nightly builds, the extension also carries the module full key up to its
                // first backslash: a key of "AB\CD" gives ".tro_AB".
                strFilename = strFilename + ".tro_"+m_applicationControlManager.database.moduleFullKey.Substring(0, m_applicationControlManager.database.moduleFullKey.IndexOf("\\"));
            }
            return strFilename;
        }

        public string getFormattedString(string a_strFormatString, IInvalidStringTransformation a_InvalidStringTransformation)
        {
            string strFilename = a_strFormatString;
            // Placeholders are %T for the module key, %d day, %m month, %y year and %D for the
            // date as yyyy-MMM-dd, all in invariant culture. For example, "%T_%y" with module key
            // "M" yields "M_" followed by the four-digit year.
            strFilename = strFilename.Replace(KEY_CHAR + "T", m_applicationControlManager.database.moduleKey);
            strFilename = strFilename.Replace(KEY_CHAR + "d", DateTime.Now.ToString("dd", CultureInfo.InvariantCulture));
            strFilename = strFilename.Replace(KEY_CHAR + "m", DateTime.Now.ToString("MM", CultureInfo.InvariantCulture));
            strFilename = strFilename.Replace(KEY_CHAR + "y", DateTime.Now.ToString("yyyy", CultureInfo.InvariantCulture));
            strFilename = strFilename.Replace(KEY_CHAR + "D", DateTime.Now.ToString("yyyy-MMM-dd", CultureInfo.InvariantCulture));
            int nParamIndex = 1;
            // Parameters are numbered from 1 in array order, so %1P takes the first parameter's
            // processed value and %2P the second's.
            foreach (var param in m_fileNameParameters)
            {
                strFilename = strFilename.Replace(KEY_CHAR + nParamIndex.ToString() + "P", param.getProcessed());
                nParamIndex++;
            }
            // Double percent signs are collapsed into one only after all other placeholders have
            // been replaced.
            strFilename = strFilename.Replace(KEY_CHAR + KEY_CHAR, KEY_CHAR);
            if (a_InvalidStringTransformation != null)
            {
                strFilename = a_InvalidStringTransformation.getValidString(strFilename);
            }
            return strFilename;
        }

        private const string KEY_CHAR = "%";

        private string m_strFormatString;
        private CTV4ApplicationControlManager m_applicationControlManager;
        private IBaseParameter[] m_fileNameParameters;
        private bool m_bEnabled;
    }
}
