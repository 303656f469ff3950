/*
 * Pairs an error code with optional free text and provides ready-made values for common codes, a
 * hasError flag and a display form of the error.
 */
namespace IXRIRIO.BaseInterfacesAndTypes
{
    public struct TParameterErrorInfo
    {
        public RWParameterErrorEnum errorEnum { get; set; }
        public bool hasError => errorEnum != RWParameterErrorEnum.NO_ERROR;
        public string errorText { get; set; }

        /// <summary>
        /// Each static member builds a fresh value with no text on every access.
        /// default(TParameterErrorInfo) matches NO_ERROR because that code is zero.
        /// </summary>
        public static TParameterErrorInfo NO_ERROR => new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.NO_ERROR };
        public static TParameterErrorInfo CANCELED => new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.CANCELED };
        public static TParameterErrorInfo NOT_CONNECTED => new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.NOT_CONNECTED };
        public static TParameterErrorInfo BUSY => new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.BUSY };
        public static TParameterErrorInfo TIMEOUT => new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.TIMEOUT };
        public static TParameterErrorInfo WRITE_PROTECTED => new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.WRITE_PROTECTED };

        /// <summary>
        /// Text is used only for OTHER_ERROR, and other codes show their enum name. So a TIMEOUT
        /// carrying the text "late" still yields "TIMEOUT", and NO_ERROR yields an empty string.
        /// </summary>
        public override string ToString()
        {
            if (this.errorEnum == RWParameterErrorEnum.NO_ERROR)
                return string.Empty;

            if (this.errorEnum == RWParameterErrorEnum.OTHER_ERROR)
                return this.errorText;

            return this.errorEnum.ToString();
        }
    }
}
