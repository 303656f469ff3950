using System.Collections.Generic;

namespace IXRIRIO.View4.DatabaseDeveloperAddOn
{
    /// <summary>
    /// A group of trace lines in the developer window's logging list: the line that opened it and
    /// the lines that belong to it.
    /// </summary>
    public class CLoggingGroup
    {
        public string mainText { get; set; }
        public List<string> subText { get; set; }

        public override string ToString()
        {
            return mainText + " [" + subText.Count.ToString() + "]";
        }
    }
}
