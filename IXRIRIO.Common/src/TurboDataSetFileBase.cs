using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.Common
{
    /// <summary>
    /// Base for objects kept in a turbo dataset XML file. Subclasses read or fill the dataset in
    /// the abstract Load and Save overloads.
    /// </summary>
    [DebuggerDisplay("{FileName}")]
    public abstract class TurboDataSetFileBase : ITurboDataSetFileBase, IFileName
    {
        #region Construction

        protected TurboDataSetFileBase()
        {
            // Nothing to do
        }
        #endregion // Construction

        #region Implementation of abstract methods

        protected abstract void Load(CTurboDataSet a_turboDataSet);

        protected abstract void Save(CTurboDataSet a_newTurboDataSet);
        #endregion   // Implementation of abstract methods

        #region Implementation of ITurboDataSetFileBase

        /// <summary>
        /// Gets access to the loaded turbo dataset.
        /// </summary>
        protected CTurboDataSet TurboDataSet { get; private set; }
        #endregion // Implementation of ITurboDataSetFileBase

        #region Implementation of IFileName

        /// <summary>
        /// Gets the absolute path and the full filename of the item's raw data source.
        /// </summary>
        public string AbsoluteFileName { get; protected set; }

        /// <summary>
        /// Gets the default extension used for each file that holds raw data of this object.
        /// </summary>
        public virtual string FileExtension
        {
            get { return ".xml"; }
        }

        /// <summary>
        /// Gets the filename of the item that provides the raw data source.
        /// </summary>
        public virtual string FileName { get; protected set; }

        public void Load(string a_fileName)
        {
            // The extension check ignores case, so "A.XML" passes for ".xml".
            if (string.IsNullOrEmpty(a_fileName))
            {
                throw new ArgumentNullException("The file name may not be null or empty!");
            }
            var fileExtension = Path.GetExtension(a_fileName);
            if (string.Compare(fileExtension, FileExtension, true, CultureInfo.InvariantCulture) != 0)
            {
                throw new ArgumentException("Invalid file extension '" + fileExtension + "' (expected: '" + FileExtension + "')!");
            }
            // The names are set before reading, so they stay changed even if readXml or the
            // subclass Load throws.
            FileName = Path.GetFileName(a_fileName);
            AbsoluteFileName = Path.GetFullPath(a_fileName);

            TurboDataSet = new CTurboDataSet();
            TurboDataSet.readXml(AbsoluteFileName);

            // Subclass parsing runs before OnLoaded, so the hook sees the populated object.
            Load(TurboDataSet);

            OnLoaded();
        }

        [DebuggerStepThrough]
        public void Save()
        {
            // Without a prior Load or Save(string), AbsoluteFileName is null and the extension
            // check in Save(string) throws.
            Save(AbsoluteFileName);
        }

        public void Save(string a_fileName, string a_turboDatasetName = null)
        {
            if (string.Compare(Path.GetExtension(a_fileName), FileExtension, true) != 0)
            {
                throw new ArgumentException("The file name '" + a_fileName + "' has the wrong file extension (expected: '" + FileExtension + "')!");
            }
            var tdsName = a_turboDatasetName;
            // Name precedence is the argument, then the last loaded or saved dataset's name, then
            // the file name, e.g. "C:\data\Config.xml" gives "Config".
            if (string.IsNullOrWhiteSpace(tdsName))
            {
                tdsName = TurboDataSet?.name;
                if (string.IsNullOrWhiteSpace(tdsName))
                {
                    tdsName = Path.GetFileNameWithoutExtension(a_fileName);
                }
            }

            FileName = Path.GetFileName(a_fileName);
            AbsoluteFileName = Path.GetFullPath(a_fileName);

            var directory = Path.GetDirectoryName(AbsoluteFileName);
            // GetDirectoryName is null for a root path. Otherwise missing folders are created
            // before saveXml writes.
            if (!string.IsNullOrWhiteSpace(directory))
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }

            // A fresh dataset is built on every save, so loaded tables survive only if the
            // subclass Save adds them again.
            CTurboDataSet turboDataSet = new CTurboDataSet(tdsName);
            Save(turboDataSet);

            OnBeforeSavingToFile(turboDataSet);

            turboDataSet.saveXml(AbsoluteFileName);
            // Replaced only after the write succeeds. If saveXml throws, the old dataset stays,
            // but the file names above are already changed.
            TurboDataSet = turboDataSet;

            OnSaved();
        }

        protected virtual void OnBeforeSavingToFile(CTurboDataSet a_newTurboDataSet)
        {
        }

        protected virtual void OnLoaded()
        {
        }

        protected virtual void OnSaved()
        {
        }
        #endregion // Implementation of IFileName
    }

    /// <summary>
    /// T must be the deriving class itself with a parameterless constructor, so LoadFromXml can
    /// create and return the concrete type.
    /// </summary>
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
