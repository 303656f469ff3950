using System.Collections.Generic;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.StandardTrovisCommonPositioner
{
    /// <remarks>
    /// This class contains exported methods that help to convert different values for ranges and ranges options
    /// </remarks>
    public class CRange
    {
        public static string getRangeOption(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Item 1 holds the number of value and text pairs that start at item 2. The fallback
            // text follows the last pair.
            int inputMapping = a_data[0].intValue;
            int rangeLast = a_data[1].intValue;

            int index = 2;

            for (int rangeIndex = 0; rangeIndex < rangeLast; rangeIndex++)
            {
                if(inputMapping==a_data[index].intValue)
                {
                    return a_data[index+1].Value;
                }
                else
                {
                    index += 2;
                }
            }

            // With no match, index is 2 plus twice the pair count, which is the fallback text.
            // With zero pairs it is item 2.
            return a_data[index].Value;
        }
    }
}
