using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace IXRIRIO.Common.Diagnostics
{
    /// <summary>
    /// Writes trace messages to System.Diagnostics.Trace (and so to its listeners, e.g.
    /// CLogFileTraceListener), with the caller's name as category. Each message kind is written
    /// only while it is in traceableTypes; a tagged message only while its tag is activated.
    /// </summary>
    public static class CTracer
    {
        private static readonly HashSet<string> m_activatedTags = new HashSet<string>();

        /// <summary>
        /// The kinds of messages that are written.
        /// </summary>
        public static ETracerMessageTypes traceableTypes { get; set; } = ETracerMessageTypes.All;

        /// <summary>
        /// The tags whose traceTag messages are written.
        /// </summary>
        public static ICollection<string> activatedTags
        {
            get { return m_activatedTags; }
        }

        public static void traceError(string a_strCategory, params object[] a_infos)
        {
            trace(ETracerMessageTypes.Error, a_strCategory, a_infos);
        }

        public static void traceWarning(string a_strCategory, params object[] a_infos)
        {
            trace(ETracerMessageTypes.Warning, a_strCategory, a_infos);
        }

        public static void traceInfo(string a_strCategory, params object[] a_infos)
        {
            trace(ETracerMessageTypes.Info, a_strCategory, a_infos);
        }

        public static void traceMethodBegin(string a_strCategory, params object[] a_infos)
        {
            trace(ETracerMessageTypes.MethodBegin, a_strCategory, a_infos);
        }

        public static void traceMethodEnd(string a_strCategory, params object[] a_infos)
        {
            trace(ETracerMessageTypes.MethodEnd, a_strCategory, a_infos);
        }

        public static void traceException(string a_strCategory, Exception a_exception, params object[] a_infos)
        {
            if ((traceableTypes & ETracerMessageTypes.Exception) == 0)
            {
                return;
            }
            Trace.WriteLine(ETracerMessageTypes.Exception + ": " + join(a_infos) + a_exception, a_strCategory);
        }

        public static void traceTag(string a_strCategory, string a_strTag, params object[] a_infos)
        {
            lock (m_activatedTags)
            {
                if (!m_activatedTags.Contains(a_strTag))
                {
                    return;
                }
            }
            Trace.WriteLine(a_strTag + ": " + join(a_infos), a_strCategory);
        }

        private static void trace(ETracerMessageTypes a_type, string a_strCategory, object[] a_infos)
        {
            if ((traceableTypes & a_type) == 0)
            {
                return;
            }
            Trace.WriteLine(a_type + ": " + join(a_infos), a_strCategory);
        }

        /// <summary>
        /// "a; b; " for the infos a and b (arrays among them flattened); null as "null".
        /// </summary>
        private static string join(object[] a_infos)
        {
            string strText = string.Empty;
            if (a_infos == null)
            {
                return strText;
            }
            foreach (object info in a_infos)
            {
                if (info is Array array && !(info is byte[]))
                {
                    foreach (object item in array)
                    {
                        strText += (item ?? "null") + "; ";
                    }
                }
                else
                {
                    strText += (info ?? "null") + "; ";
                }
            }
            return strText;
        }
    }
}
