/*
 * Extension methods that fingerprint a turbo dataset and compare two datasets by content.
 */
using System;
using System.IO;
using IXRIRIO.Common.Security;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.Common.TypeExtensions
{
    /// <summary>
    /// Provides extension methods for class <see cref="CTurboDataSet">.
    /// </summary>
    public static class CTurboDataSetTypeExtension
    {
        /// <summary>
        /// Serializes the dataset as XML into memory and returns the 16-bit CRC of those bytes, so
        /// any change to the XML text changes the checksum input.
        /// </summary>
        public static ushort calculateCrc(this CTurboDataSet a_turboDataSet)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                a_turboDataSet.saveXml(memoryStream);
                return CCrc16.calculateCrc(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Checks name and table count first; then each table here must exist by name in the other
        /// and compare identical, where cells that are null or empty count as equal.
        /// </summary>
        public static bool isIdenticalTo(this CTurboDataSet a_turboDataSet, CTurboDataSet a_turboDataSetForComparisson)
        {
            if (a_turboDataSetForComparisson == null)
            {
                throw new ArgumentNullException("The argument 'a_turboDataSetForComparisson' shall not be null!");
            }
            if (a_turboDataSet.name != a_turboDataSetForComparisson.name)
            {
                return false;
            }
            if (a_turboDataSet.tableCount != a_turboDataSetForComparisson.tableCount)
            {
                return false;
            }
            foreach (var turboDataTable1 in a_turboDataSet.tables)
            {
                CTurboDataTable turboDataTable2 = a_turboDataSetForComparisson.getTable(turboDataTable1.name);
                if (turboDataTable2 == null)
                {
                    return false;
                }
                if (!turboDataTable1.isIdenticalTo(turboDataTable2))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
