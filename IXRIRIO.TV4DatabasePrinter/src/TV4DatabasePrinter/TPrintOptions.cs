/*
 * Bit flags combined with OR; DEFAULT is zero, meaning no flag is set.
 */
using System;

namespace IXRIRIO.TV4DatabasePrinter
{
    [Flags]
    public enum TPrintOptions
    {
        DEFAULT = 0,
        PRINT_DIRECTLY = 1,
    }
}
