using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.StandardTrovisCommonPositioner
{
    /// <remarks>
    /// This class contains exported methods that help to convert which could be used in the 
    /// special properties of this plugin
    /// </remarks>
    public class CConvert
    {
        /// <summary>
        /// 40013 - Serial number of executer
        ///     bit-0/  8: Month
        ///     bit-8/ 24: decimal digits (Number)
        ///     bit24/ 26: set to 0          
        ///     bit26/ 29: Company Code IXRIRIO:6, ABB: 2
        /// bit29/ 32: Year (3 digits are enough)
        /// Internal Number + Pneumatic Executer has own count
        /// Company Code + MMYeardddddddd must be unique (you can check this by using "MLR Setup.exe")
        /// example 011 92 234567 3 = 23.12.2006; ABB; number 234567
        /// Example: 011|00110|010110111100000111|110 (bin), 3758096383 (dec) = unique serial number of TROVIS 3760
        /// </summary>
        public static string convertUniqueIDHighToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
           if (a_data[0].Value == "")
              return "";

           // The cast drops any fraction of the stored double before the bits are masked.
           long value = (long) a_data[0].doubleValue;
           // Fields are written from the highest bits down, with the full number appended, e.g.
           // 536870913 gives "1|0|0|0|1, (536870913)". The field at bit 8 takes only 16 bits here.
           return ((value & 0xE0000000)>>29).ToString() + "|" 
              + ((value & 0x1C000000)>>26).ToString() + "|" 
              + ((value & 0x03000000)>>24).ToString() + "|" 
              + ((value & 0x00FFFF00)>>8).ToString() + "|" 
              + ((value & 0x000000FF)).ToString() + ", (" + value.ToString() + ")";
        }

        public static string convertUniqueIDHighToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
           if (a_data[0].Value == "")
              return "";

           // Splitting on both separators also yields the appended " (value)" part. It is ignored,
           // and only the first five fields, from highest to lowest, are used.
           string[] parameterList = a_data[0].Value.Split(new char[] { '|', ',' });

           // Each field is shifted back to its bit position. long.Parse throws on a non-numeric
           // field or when fewer than five fields are present.
           return (((long.Parse(parameterList[0]))<<29) 
              + ((long.Parse(parameterList[1])) << 26) 
              + ((long.Parse(parameterList[2])) << 24)
              + ((long.Parse(parameterList[3])) << 8)
              + (long.Parse(parameterList[4]))).ToString();
        }
    }
}
