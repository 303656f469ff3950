using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.CoreSCS
{
    /// <summary>
    /// One entry stands for the same parameter requested by several client groups and passes each
    /// result on to all of them.
    /// </summary>
    class CCyclicReadWriteParameter:CReadWriteParameter
    {
        internal CCyclicReadWriteParameter()
        {
            clientReadWriteParameters = new List<CReadWriteParameter>();
        }
        internal List<CReadWriteParameter> clientReadWriteParameters { get; set; }
        /// <summary>
        /// When timeStamp is set, it does also set the timestamps of all CleintPrameters to the same value as well as copies the data and error members.
        /// </summary>
        public override long timeStamp
        {
            get
            {
                return base.timeStamp;
            }
            set
            {
                // The base value is set first, so clients receive the stored timestamp through the
                // getter.
                base.timeStamp = value;
                foreach (CReadWriteParameter rwp in clientReadWriteParameters)
                {
                    // data and error are copied before timestamp because a nonzero timestamp is
                    // what marks a client parameter as finished.
                    rwp.data = data;
                    rwp.error = error;
                    rwp.timeStamp = this.timeStamp;
                }
            }
        }
    }
}
