using System.Diagnostics;

namespace IXRIRIO.Common
{
    /// <summary>
    /// Records text and progress information that shall be used for progress dialogs.
    /// </summary>
    [DebuggerDisplay("Progress: {progress}%, Message: {message}, Is Failed: {isFailed}")]
    public struct TProgressInfo : IProgressInfo
    {
        /// <summary>
        /// Gets or sets a flag that indicates whether the active operation has failed.
        /// </summary>
        public bool isFailed { get; private set; }

        /// <summary>
        /// Gets or sets the localized message that describes the active operation.
        /// </summary>
        public string message { get; private set; }

        /// <summary>
        /// Gets or sets the progress information (in percent).
        /// </summary>
        public int progress { get; private set; }

        /// <summary>
        /// Initializes a new TProgressInfo instance.
        /// </summary>
        /// <param name="a_progress">
        /// The progress information (in percent).
        /// </param>
        public TProgressInfo(int a_progress)
            : this(a_progress, null, false)
        {
        }

        /// <summary>
        /// Initializes a new TProgressInfo instance.
        /// </summary>
        /// <param name="a_progress">
        /// The progress information (in percent).
        /// </param>
        /// <param name="a_message">
        /// The localized message that describes the active operation.
        /// </param>
        public TProgressInfo(int a_progress, string a_message)
            : this(a_progress, a_message, false)
        {
        }

        /// <summary>
        /// Initializes a new TProgressInfo instance.
        /// </summary>
        /// <param name="a_progress">
        /// The progress information (in percent).
        /// </param>
        /// <param name="a_message">
        /// The localized message that describes the active operation.
        /// </param>
        /// <param name="a_isFailed">
        /// A flag that indicates whether the active operation has failed.
        /// </param>
        public TProgressInfo(int a_progress, string a_message, bool a_isFailed)
            : this()
        {
            // Chaining to this() zeroes the backing fields first, which older C# versions require
            // before a struct constructor may call auto-property setters. Progress is not
            // range-checked, so values outside 0 to 100 are stored as given. The shorter
            // constructors leave message null and isFailed false.
            progress = a_progress;
            message = a_message;
            isFailed = a_isFailed;
        }
    }
}
