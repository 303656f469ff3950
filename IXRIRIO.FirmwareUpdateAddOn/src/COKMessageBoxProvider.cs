/*
 * Answers every message-box request at once with a fixed positive result and never shows any UI.
 * Its job is to let callers run on without a user, while remembering the last Error or Warning
 * message they raised. Each overload that takes an icon checks that icon first: for Error or
 * Warning it stores the trimmed caption and text in errorMessage, which hasError then reports.
 * Only after that does it map the button set to a result. All instance state is that one string,
 * which all the icon overloads share.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    public class COKMessageBoxProvider : IMessageBoxProvider
    {
        /// <summary>
        /// With no icon here, this overload never touches errorMessage, so it cannot change
        /// hasError.
        /// </summary>
        public ProviderMessageBoxResultEx Show(string a_strText)
        {
            return ProviderMessageBoxResultEx.OK;
        }

        public ProviderMessageBoxResultEx Show(string a_strText,
                                               string a_strCaption)
        {
            return ProviderMessageBoxResultEx.OK;
        }

        public ProviderMessageBoxResultEx Show(string a_strText,
                                               string a_strCaption,
                                               ProviderMessageBoxButtons a_buttons)
        {
            // Each button set maps to its positive answer: OK for OK and OKCancel, Yes for YesNo
            // and YesNoCancel. Cancel and No are never returned.
            switch (a_buttons)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                case ProviderMessageBoxButtons.OK:
#pragma warning restore CS0618 // Type or member is obsolete
                    {
                        return ProviderMessageBoxResultEx.OK;
                    }
                case ProviderMessageBoxButtons.OKCancel:
                    {
                        return ProviderMessageBoxResultEx.OK;
                    }
                case ProviderMessageBoxButtons.YesNo:
                    {
                        return ProviderMessageBoxResultEx.Yes;
                    }
                case ProviderMessageBoxButtons.YesNoCancel:
                    {
                        return ProviderMessageBoxResultEx.Yes;
                    }
                // Any value outside the four listed sets throws rather than picking an answer.
                default:
                    {
                        throw new NotImplementedException();
                    }
            }
        }

        /// <summary>
        /// Derived on every read, so an errorMessage of null or "" reads as no error.
        /// </summary>
        public bool hasError
        {
            get
            {
                return !String.IsNullOrEmpty(errorMessage);
            }
        }
        /// <summary>
        /// Only this class can set it. It is overwritten by each later Error or Warning call and is
        /// never cleared here, so it keeps the last such message.
        /// </summary>
        public string errorMessage { get; private set; }

        public ProviderMessageBoxResultEx Show(string a_strText,
                                               string a_strCaption,
                                               ProviderMessageBoxButtons a_buttons,
                                               ProviderMessageBoxIcon a_icon)
        {
            // Only Error and Warning are recorded. Every other icon leaves errorMessage as it was.
            switch (a_icon)
            {
                case ProviderMessageBoxIcon.Error:
                case ProviderMessageBoxIcon.Warning:
                    // Caption "Update" and text "Failed" give "Update", a newline and "Failed". A
                    // null caption gives a leading newline, which Trim removes, leaving just
                    // "Failed". If both are null, the result is "", so hasError stays false.
                    errorMessage = (a_strCaption + System.Environment.NewLine + a_strText).Trim();
                    break;

            }

            switch (a_buttons)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                case ProviderMessageBoxButtons.OK:
#pragma warning restore CS0618 // Type or member is obsolete
                    {
                        return ProviderMessageBoxResultEx.OK;
                    }
                case ProviderMessageBoxButtons.OKCancel:
                    {
                        return ProviderMessageBoxResultEx.OK;
                    }
                case ProviderMessageBoxButtons.YesNo:
                    {
                        return ProviderMessageBoxResultEx.Yes;
                    }
                case ProviderMessageBoxButtons.YesNoCancel:
                    {
                        return ProviderMessageBoxResultEx.Yes;
                    }

                default:
                    {
                        throw new NotImplementedException();
                    }
            }
        }

        /// <summary>
        /// The default button takes no part in the result, which depends only on the button set.
        /// </summary>
        public ProviderMessageBoxResultEx Show(string a_strText,
                                               string a_strCaption,
                                               ProviderMessageBoxButtons a_buttons,
                                               ProviderMessageBoxIcon a_icon,
                                               ProviderMessageBoxDefaultButton a_defaultButton)
        {
            switch (a_icon)
            {
                case ProviderMessageBoxIcon.Error:
                case ProviderMessageBoxIcon.Warning:
                    errorMessage = (a_strCaption + System.Environment.NewLine + a_strText).Trim();
                    break;
            }

            switch (a_buttons)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                case ProviderMessageBoxButtons.OK:
#pragma warning restore CS0618 // Type or member is obsolete
                    {
                        return ProviderMessageBoxResultEx.OK;
                    }
                case ProviderMessageBoxButtons.OKCancel:
                    {
                        return ProviderMessageBoxResultEx.OK;
                    }
                case ProviderMessageBoxButtons.YesNo:
                    {
                        return ProviderMessageBoxResultEx.Yes;
                    }
                case ProviderMessageBoxButtons.YesNoCancel:
                    {
                        return ProviderMessageBoxResultEx.Yes;
                    }
                default:
                    {
                        throw new NotImplementedException();
                    }
            }
        }

        /// <summary>
        /// Only the caption and a_strText go into errorMessage. a_strDescText is not recorded.
        /// </summary>
        public ProviderMessageBoxResultEx Show(string a_strText,
                                               string a_strDescText,
                                               string a_strCaption,
                                               ProviderMessageBoxButtons a_buttons,
                                               ProviderMessageBoxIcon a_icon,
                                               ProviderMessageBoxDefaultButton a_defaultButton)
        {
            switch (a_icon)
            {
                case ProviderMessageBoxIcon.Error:
                case ProviderMessageBoxIcon.Warning:
                    errorMessage = (a_strCaption + System.Environment.NewLine + a_strText).Trim();
                    break;
            }

            switch (a_buttons)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                case ProviderMessageBoxButtons.OK:
#pragma warning restore CS0618 // Type or member is obsolete
                    {
                        return ProviderMessageBoxResultEx.OK;
                    }
                case ProviderMessageBoxButtons.OKCancel:
                    {
                        return ProviderMessageBoxResultEx.OK;
                    }
                case ProviderMessageBoxButtons.YesNo:
                    {
                        return ProviderMessageBoxResultEx.Yes;
                    }
                case ProviderMessageBoxButtons.YesNoCancel:
                    {
                        return ProviderMessageBoxResultEx.Yes;
                    }
                default:
                    {
                        throw new NotImplementedException();
                    }
            }
        }

        /// <summary>
        /// The exception is neither stored nor shown, so errorMessage and hasError stay unchanged.
        /// </summary>
        public void Show(Exception a_exception)
        {
            
        }

        /// <summary>
        /// Neither the error string nor the exception is recorded, unlike the Error and Warning
        /// icon calls.
        /// </summary>
        public void Show(string a_strError,
                         Exception a_exception)
        {
            
        }

        /// <summary>
        /// Custom button labels, the default button, the not-show-again text and the translations
        /// are all ignored.
        /// </summary>
        public ProviderMessageBoxResultEx Show(string a_strText,
                                               string a_strDescText,
                                               string a_strCaption,
                                               string[] a_strButtonText,
                                               ProviderMessageBoxIcon a_icon,
                                               ProviderMessageBoxDefaultButton a_defaultButton,
                                               string a_strNotShowAgainDesc,
                                               ICollection<KeyValuePair<string,string>> a_translatedDesc
            )
        {
            switch (a_icon)
            {
                case ProviderMessageBoxIcon.Error:
                case ProviderMessageBoxIcon.Warning:
                    errorMessage = (a_strCaption + System.Environment.NewLine + a_strText).Trim();
                    break;
            }

            // Returns Continue whatever button labels were passed, so no index into
            // a_strButtonText is ever chosen.
            return ProviderMessageBoxResultEx.Continue;
        }


        /// <summary>
        /// Does nothing, because no text is ever shown that could need translating.
        /// </summary>
        public void setLanguage(string a_strLanguage) { }
    }
}
