using System.Diagnostics;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.Common
{
    [DebuggerDisplay("{FileName}")]
    public abstract class TurboDataSetFileBase<T> : TurboDataSetFileBase where T : TurboDataSetFileBase<T>, new()
    {
        #region Construction

        protected TurboDataSetFileBase()
        {
            // Nothing to do
        }
        #endregion // Construction

        /// <summary>
        /// Static method to instantiate a new file object from an xml file
        /// </summary>
        /// <param name="a_fileName"> Filename of the xml file </param>
        /// <returns> The loaded file object </returns>
        public static T LoadFromXml(string a_fileName)
        {
            T file = new T();
            file.Load(a_fileName);
            return file;
        }
    }
}
