/*
 * Declares two enumerations with fixed numeric values: the data types a parameter can carry (from
 * Void through ByteArray) and the ways a string is terminated or padded.
 */
using System;
using IXRIRIO.BaseInterfaces.Helper;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommunicationDatabase
{
    public enum TParameterType
    {
       Void=0,
       BitCoded=1,
       Byte=2,
       SByte=3,
       Int16=4,
       Int32=5,
       UInt16=6,
       UInt32=7,
       Float32 = 8, 
       Float64 = 9, 
       ASCIIString = 10, 
       UTF8String = 11,
       PackedAsciiString = 12,
       ByteArray = 13
    }

    public enum TStringType
    {
        None=0,
        NoZero=1,
        AppendZero=2,
        FillWithZero=3,
        FillWithSpaces=4
    }
}
