using System;

namespace IXRIRIO.Common
{
    /// <summary>
    /// Provides access to the asynchronous event settings.
    /// </summary>
    public struct TEventsConfig
    {
        /// <summary>
        /// Gets or sets the asynchronous event delay (in milliseconds) that shall be used.
        /// </summary>
        public int asyncDelay { get; set; }

        /// <summary>
        /// Gets or sets the flag that indicates whether events shall be raised asynchronously.
        /// </summary>
        public bool isAsync { get; set; }

        /// <summary>
        /// Initializes a new TEventsConfig instance.
        /// </summary>
        /// <param name="a_bIsAsync">
        /// A flag that indicates whether events shall be raised asynchronously.
        /// </param>
        /// <param name="a_nAsyncDelay">
        /// The asynchronous event delay ins milliseconds that shall be used.
        /// </param>
        public TEventsConfig(bool a_bIsAsync, int a_nAsyncDelay)
            : this()
        {
            // Zero is accepted and only negative delays are rejected. A default struct value skips
            // this check and holds false and 0. Chaining to this() lets older C# versions assign
            // the auto-properties.
            if (a_nAsyncDelay < 0)
            {
                throw new ArgumentOutOfRangeException("The asynchronous delay may not be negative!");
            }
            isAsync = a_bIsAsync;
            asyncDelay = a_nAsyncDelay;
        }
    }
}
