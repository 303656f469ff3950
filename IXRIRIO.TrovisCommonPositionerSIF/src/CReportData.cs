/*
 * Extends a raw data record with report status codes, error text, a diagram and three flag
 * parameters for validity, write protection and reference. The flag parameters must be attached
 * through the set...Parameter methods before any flag is read or written; setFlag and
 * getCurrentValueAsObject reach them by number and by name. Subclasses add their own named values
 * and report their test status slot.
 */
using IXRIRIO.CoreObjects;
using System.ComponentModel;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    public class CReportData : CRawData, INotifyPropertyChanged
    {
        /// <summary>
        /// Matches the three cases 0 to 2 that setFlag accepts.
        /// </summary>
        public const int NUMBER_OF_FLAGS = 3;
        const int FRC_DYNAMIC_TEST_OFFSET = 2000;

        /// <summary>
        /// Codes and overview statuses share one enum; TEST_NUL_INVALID, TEST_VALID and TEST_ERROR
        /// are aliases of 0, 1 and 255, and RS_OUT_OF_MEMORY evaluates to 2020.
        /// </summary>
        public enum ReportStatus
        {
            RS_NO_FUNCTION_PERFORMED = 0,
            RS_NO_ERROR = 1,
            //error numbers, start with 2000

            RS_OUT_OF_MEMORY = (FRC_DYNAMIC_TEST_OFFSET + 20),

            RS_UNKNOWN = 255, /* error case, but send wrong error number from the table of c-code */

            // The test status as the report overview shows it.
            TEST_NUL_INVALID = RS_NO_FUNCTION_PERFORMED,
            TEST_VALID = RS_NO_ERROR,
            TEST_PARTIAL_TESTED = 2,
            TEST_ERROR = RS_UNKNOWN
        }

        public string errorText { get; set; }

        public CDiagramData diagram { get; set; }

        private IBaseParameter m_validParameter;
        private IBaseParameter m_writeProtectedParameter;
        private IBaseParameter m_referenceParameter;

        public void setValidParameter(IBaseParameter a_Parameter)
        {
            m_validParameter = a_Parameter;
        }
        public void setWriteProtectedParameter(IBaseParameter a_Parameter)
        {
            m_writeProtectedParameter = a_Parameter;
        }

        public void setReferenceParameter(IBaseParameter a_Parameter)
        {
            m_referenceParameter = a_Parameter;
        }

        /// <summary>
        /// Any nonzero intValue counts as true; the parameter must have been attached with
        /// setValidParameter first.
        /// </summary>
        public bool getIsValid()
        {
            return m_validParameter.intValue != 0;
        }

        public void setIsValid(bool a_bIsValid, TParameterDataSource a_source)
        {
            // Stores the flag as 1 or 0; a node source also clears the modified flag, as in
            // CRawData.setRawValue.
            m_validParameter.intValue = a_bIsValid == true ? 1 : 0;
            m_validParameter.parameterSource = a_source;
            if (a_source == TParameterDataSource.TDS_NODE)
            {
                m_validParameter.modifiedFlag = false;
            }
        }

        public bool getIsWriteProtected()
        {
            return m_writeProtectedParameter.intValue != 0;
        }

        public void setIsWriteProtected(bool a_bIsWriteProtected, TParameterDataSource a_source)
        {
            m_writeProtectedParameter.intValue = a_bIsWriteProtected == true ? 1 : 0;
            m_writeProtectedParameter.parameterSource = a_source;
            if (a_source == TParameterDataSource.TDS_NODE)
            {
                m_writeProtectedParameter.modifiedFlag = false;
            }
        }

        public bool getIsReference()
        {
            return m_referenceParameter.intValue != 0;
        }

        public void setIsReference(bool a_bIsReference, TParameterDataSource a_source)
        {
            m_referenceParameter.intValue = a_bIsReference == true ? 1 : 0;
            m_referenceParameter.parameterSource = a_source;
            if (a_source == TParameterDataSource.TDS_NODE)
            {
                m_referenceParameter.modifiedFlag = false;
            }
        }

        /// <summary>
        /// Get-only with no initializer, so the base returns 0; subclasses override it with their
        /// status slot.
        /// </summary>
        public virtual int testStatusID { get; }

        public CReportData(CDataDescriptor[] a_descriptors, IApplicationInfo a_appInfo, int a_nRawDataIndex) :
            base(a_descriptors, a_appInfo, a_nRawDataIndex)
        {
            // Starts empty rather than null.
            errorText = "";
        }

        /// <summary>
        /// Flag numbers 0 to NUMBER_OF_FLAGS - 1 map to validity, write protection and reference in
        /// that order.
        /// </summary>
        public void setFlag(int a_nFlagType, bool a_bValue, TParameterDataSource a_source)
        {
            switch (a_nFlagType)
            {
                case 0: setIsValid(a_bValue, a_source);
                    break;
                case 1:setIsWriteProtected(a_bValue, a_source);
                    break;
                case 2: setIsReference(a_bValue, a_source);
                    break;
                default: throw new System.ArgumentOutOfRangeException("a_nFlagType");
            }
        }

        /// <summary>
        /// Flag names return bools; any other name is returned unchanged, so an unknown variable
        /// shows up as its own name rather than failing.
        /// </summary>
        public virtual object getCurrentValueAsObject(string a_strVarName)
        {
            switch (a_strVarName)
            {
                /* FLAGS*/
                case "paramValidity":
                    return getIsValid();
                case "paramWriteProtection":
                    return getIsWriteProtected();
                case "paramReference":
                    return getIsReference();

                default:
                    return a_strVarName;
            }
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name only when at least one handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string a_propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_propertyName));
            }
        }
        #endregion
    }
}
