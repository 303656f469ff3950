using System;

namespace IXRIRIO.Common.Diagnostics
{
    /// <summary>
    /// The kinds of CTracer messages; CTracer.traceableTypes selects those that are written.
    /// </summary>
    [Flags]
    public enum ETracerMessageTypes
    {
        None = 0,
        Error = 0x01,
        Exception = 0x02,
        Info = 0x04,
        MethodBegin = 0x08,
        MethodEnd = 0x10,
        Warning = 0x20,
        All = Error | Exception | Info | MethodBegin | MethodEnd | Warning
    }
}
