/*
 * Holds an asynchronous flag and a delay in milliseconds; the constructor rejects a negative delay
 * before either value is stored.
 */
using System;

namespace IXRIRIO.LittleTools
{
    public struct TEventsConfig
    {
        #region Members

        /// <summary>
        /// Delay in ms
        /// </summary>
        public int asyncDelay { get; set; }

        public bool isAsync { get; set; }

        #endregion Members

        #region Constructor

        public TEventsConfig(bool a_bIsAsync, int a_nAsyncDelay)
            : this()
        {
            if (a_nAsyncDelay < 0)
            {
                throw new ArgumentOutOfRangeException("The asynchronous delay may not be negative!");
            }

            this.isAsync = a_bIsAsync;
            this.asyncDelay = a_nAsyncDelay;
        }

        #endregion Constructor
    }
}
