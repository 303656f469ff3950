/*
 * Carries a progress snapshot: action text, a percentage, an error flag and details, plus nested
 * snapshots for sub-steps. All setters are private, so values come only from the constructors or
 * the empty marker. areEqual compares two snapshots by value and recurses into their children.
 * isEmpty recognizes the marker returned by empty, whose progress is -1.
 */
using System;

namespace IXRIRIO.LittleTools
{
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("{actionText}, {progress}%, {errorDetails}, Children Count: {subProgressInfos.Length}")]
    public struct TProgressInfo
    {
        #region Properties

        public string actionText { get; private set; }

        public static TProgressInfo empty
        {
            get
            {
                // A progress of -1 lies below any valid percentage, so isEmpty reports true for
                // this value, while every other field keeps its default.
                return new TProgressInfo { progress = -1 };
            }
        }

        public string errorDetails { get; private set; }

        public bool isError { get; private set; }

        public int progress { get; private set; }

        public TProgressInfo[] subProgressInfos { get; private set; }

        #endregion Properties

        #region Constructor

        public TProgressInfo(string a_strActionText, int a_nProgress)
            : this(a_strActionText, a_nProgress, false, null, null)
        {
        }

        public TProgressInfo(string a_strActionText, int a_nProgress, bool a_bIsError)
            : this(a_strActionText, a_nProgress, a_bIsError, null, null)
        {
        }

        public TProgressInfo(string a_strActionText, int a_nProgress, bool a_bIsError, string a_strErrorDetails)
            : this(a_strActionText, a_nProgress, a_bIsError, a_strErrorDetails, null)
        {
        }

        /// <summary>
        /// The sub-snapshot array is stored as passed, and null means no children; areEqual treats
        /// null and an empty array as different.
        /// </summary>
        public TProgressInfo(string a_strActionText, int a_nProgress, bool a_bIsError, string a_strErrorDetails, TProgressInfo[] a_subProgressInfo)
            : this()
        {
            this.actionText = a_strActionText;
            this.progress = a_nProgress;
            this.isError = a_bIsError;
            this.errorDetails = a_strErrorDetails;
            this.subProgressInfos = a_subProgressInfo;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Compares two TProgressInfo objects
        /// </summary>
        public static bool areEqual(TProgressInfo a_progressInfoA, TProgressInfo a_progressInfoB)
        {
            // Scalar fields are compared first, and string equality is ordinal, so two null action
            // texts match. Example: ("Copy", 40) against ("Copy", 41) fails here and falls through
            // to the final false.
            if ((a_progressInfoA.actionText == a_progressInfoB.actionText) &&
                (a_progressInfoA.isError == a_progressInfoB.isError) &&
                (a_progressInfoA.errorDetails == a_progressInfoB.errorDetails) &&
                (a_progressInfoA.progress == a_progressInfoB.progress))
            {
                // no children
                if (a_progressInfoA.subProgressInfos == null &&
                    a_progressInfoB.subProgressInfos == null)
                {
                    return true;
                }

                // children on one side only
                if (a_progressInfoA.subProgressInfos == null ||
                    a_progressInfoB.subProgressInfos == null)
                {
                    return false;
                }

                // children
                if (a_progressInfoA.subProgressInfos.Length == a_progressInfoB.subProgressInfos.Length)
                {
                    // Children are matched by position, so the same snapshots in another order
                    // count as different.
                    for (int i = 0; i < a_progressInfoA.subProgressInfos.Length; i++)
                    {
                        if (!areEqual(a_progressInfoA.subProgressInfos[i], a_progressInfoB.subProgressInfos[i]))
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }

            // Reached when any scalar field differs or the child arrays differ in length.
            return false;
        }

        public static bool isEmpty(TProgressInfo a_progressInfo)
        {
            // Progress must be below zero, so a zero-progress snapshot with no text is not empty.
            if (string.IsNullOrEmpty(a_progressInfo.actionText) &&
                (a_progressInfo.isError == false) &&
                string.IsNullOrEmpty(a_progressInfo.errorDetails) &&
                (a_progressInfo.progress < 0))
            {
                return true;
            }

            return false;
        }

        #endregion Methods
    }
}
