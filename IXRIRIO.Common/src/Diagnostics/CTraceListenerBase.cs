/*
 * Generic base for trace listeners that funnels every Write and WriteLine overload of
 * TraceListener into one filtered call of processTracerMessage. Objects become strings through
 * Convert.ToString, and calls without a category pass an empty string as the category. A category
 * passes only if it is found in whiteList when that list is set; otherwise it passes unless it is
 * found in blackList. Both lookups use ArrayList.BinarySearch. setEnabling adds or removes the
 * given instance in Trace.Listeners, and an add is skipped while any listener of the type
 * parameter is already registered.
 */
using System;
using System.Collections;
using System.Diagnostics;

namespace IXRIRIO.Common.Diagnostics
{
    //***********************************************************************
    /// <summary>
    /// The CTraceListenerBase implements the mechanism to automatically register
    /// the listener at the Tracer.
    /// </summary>
    //***********************************************************************
    public abstract class CTraceListenerBase<TraceListenerType> : TraceListener
        where TraceListenerType : TraceListener
    {
        #region Methods

        //***********************************************************************
        [Conditional("TRACE")]
        public abstract void processTracerMessage(string a_strMessage, string a_strCategory);
        //***********************************************************************

        //***********************************************************************
        [Conditional("TRACE")]
        protected void setEnabling(TraceListenerType a_instance, bool a_bIsEnabled)
        //***********************************************************************
        {
            // On enable, any listener already of type TraceListenerType counts as registered, even
            // a different object, so a second add is skipped.
            if (a_bIsEnabled)
            {
                foreach (object temp in Trace.Listeners)
                {
                    if (temp is TraceListenerType)
                    {
                        return;
                    }
                }
                Trace.Listeners.Add(a_instance);
            }
            else
            {
                // Removal targets this exact instance, and Contains guards the call.
                if (Trace.Listeners.Contains(a_instance))
                {
                    Trace.Listeners.Remove(a_instance);
                }
            }            
        }

        //***********************************************************************
        public override void Write(object a_object)
        //***********************************************************************
        {
            // Write forwards to WriteLine, so a partial write is handled as a whole message, and a
            // missing category becomes an empty string.
            WriteLine(Convert.ToString(a_object), string.Empty);
        }

        //***********************************************************************
        public override void Write(string a_strMessage)
        //***********************************************************************
        {
            WriteLine(a_strMessage, string.Empty);
        }

        //***********************************************************************
        public override void Write(object a_object, string a_strCategory)
        //***********************************************************************
        {
            // Category overloads pass the given category through unchanged to the filtered
            // WriteLine.
            WriteLine(Convert.ToString(a_object), a_strCategory);
        }

        //***********************************************************************
        public override void Write(string a_strMessage, string a_strCategory)
        //***********************************************************************
        {
            WriteLine(a_strMessage, a_strCategory);
        }

        //***********************************************************************
        public override void WriteLine(object a_object)
        //***********************************************************************
        {
            WriteLine(Convert.ToString(a_object), string.Empty);
        }

        //***********************************************************************
        public override void WriteLine(string a_strMessage)
        //***********************************************************************
        {
            WriteLine(a_strMessage, string.Empty);
        }

        //***********************************************************************
        public override void WriteLine(object a_object, string a_strCategory)
        //***********************************************************************
        {
            WriteLine(Convert.ToString(a_object), a_strCategory);
        }

        //***********************************************************************
        public override void WriteLine(string a_strMessage, string a_strCategory)
        //***********************************************************************
        {
            try
            {
                // When a white list is set, the black list is ignored entirely.
                if (whiteList != null)
                {
                    // BinarySearch returns a negative index for an absent category and is reliable
                    // only on a sorted list; a message without a category passes only if the list
                    // holds an empty string.
                    if (whiteList.BinarySearch(a_strCategory) < 0)
                    {
                        return;
                    }
                }
                else if (blackList != null)
                {
                    // An index of zero or more means the category is listed, so the message is
                    // dropped.
                    if (blackList.BinarySearch(a_strCategory) > -1)
                    {
                        return;
                    }
                }

                // Exceptions from filtering or from the subclass's processing end in the empty
                // catch, so WriteLine does not throw into the tracing caller.
                processTracerMessage(a_strMessage, a_strCategory);
            }
            catch { }
        }

        #endregion Methods

        #region Properties

        //***********************************************************************
        /// <summary>
        /// Property gets or sets the black list.
        /// The black list prohibits tracing for categories containing entries of
        /// the blacklist.
        /// </summary>
        //***********************************************************************
        public ArrayList blackList { get; set; }

        //***********************************************************************
        /// <summary>
        /// Property gets or sets the white list.
        /// The white list limits tracing to categories containing entries of
        /// the whitelist only.
        /// </summary>
        //***********************************************************************
        public ArrayList whiteList { get; set; }

        #endregion Properties
    }
}
