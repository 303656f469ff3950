using System.Collections.Generic;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// Medium from version 310 on: its own filling limit in percent, read after the items of
    /// the earlier versions.
    /// </summary>
    public class CMedium310 : CMedium300
    {
        public double limitInPercent { get; set; }

        internal override void ExtractData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            base.ExtractData(a_params, ref a_nOffset);
            limitInPercent = a_params[a_nOffset].doubleValue; a_nOffset++;
        }

        internal override void UpdateData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            base.UpdateData(a_params, ref a_nOffset);
            a_params[a_nOffset].doubleValue = limitInPercent; a_nOffset++;
        }
    }
}
