/*
 * Cursor names as static read-only strings, not CCursor instances.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
    public class CCursors
    {
        public static readonly String Hand = "Hand";
        public static readonly String Arrow = "Arrow";
    }
}
