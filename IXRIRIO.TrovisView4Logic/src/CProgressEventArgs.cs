/*
 * Progress report for a running action: the action name, the progress value, the parameter error
 * code and message, the manager and a tag, all set in the constructor. hasError is true for any
 * code other than NO_ERROR. ToString prints the action, the progress and that flag, but not the
 * message.
 */
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.TrovisView4Logic
{
    public class CProgressEventArgs
    {
        public string errorMessage { get; }

        public RWParameterErrorEnum errorEnum { get; }

        public bool hasError => errorEnum != RWParameterErrorEnum.NO_ERROR;

        public int progress { get; }

        public string action { get; }

        public CTV4ApplicationControlManager appControlManager { get; }

        public object tag { get; }

        public CProgressEventArgs(string a_strAction, int a_nProgress, RWParameterErrorEnum a_errorEnum, string a_strErrorMessage, CTV4ApplicationControlManager a_appControlManager, object a_tag)
        {
            progress = a_nProgress;
            action = a_strAction;
            errorEnum = a_errorEnum;
            errorMessage = a_strErrorMessage;
            appControlManager = a_appControlManager;
            this.tag = a_tag;
        }

        public override string ToString()
        {
            return "action='" + action + "', progress=" + progress.ToString() + ", error=" + hasError.ToString();
        }
    }
}
