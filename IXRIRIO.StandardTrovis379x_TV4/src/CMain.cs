using System.Collections.Generic;
using Microsoft;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.StandardTrovis379x_TV4
{
    public class CMain
    {
        /// <summary>
        /// compares attribute of current module with attribute of first (source) module
        /// returns attribute's value of second (destination) module if source module is first
        /// </summary>
        public static string getDefaultRegulationModeSecondModule(IList<ITreeItem> a_list, IApplicationInfo a_info)
        {
            // The list needs at least five items, because indexes 0 to 4 are always read.
            int firstParameter = a_list[0].intValue;
            int secondParameter = a_list[1].intValue;
            int currentParameter = a_list[2].intValue;
            int currentSource = a_list[3].intValue;
            int currentParameterTwo = a_list[4].intValue;
            if (firstParameter == secondParameter && currentParameter == currentSource) {
                // Index 5 is read only when both pairs match, so a five-item list works whenever
                // they differ.
                currentParameterTwo = a_list[5].intValue;
            }
            return currentParameterTwo.ToString();
        }
    }
}
