using System.ComponentModel;
using System.IO;

namespace IXRIRIO.ScriptingAddOn
{
    /// <summary>
    /// a script file
    /// </summary>
    public class CScriptFileDesc : INotifyPropertyChanged
    {
        private string m_strFileName;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// absolute filename of the script file
        /// </summary>
        public string filename
        {
            get
            {
                return m_strFileName;
            }
            set
            {
                // Assigning an unchanged value raises no notification.
                if (value != m_strFileName)
                {
                    m_strFileName = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("filename"));
                        // name is derived from filename, so its bindings, such as the toolbar
                        // button caption, must be told too.
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("name"));
                    }
                }
            }
        }

        /// <summary>
        /// name of the menu item, that is the filename without file extension
        /// </summary>
        public string name
        {
            // For example, C:\Scripts\setup.py gives setup, and a null filename gives null.
            get
            {
                // returns the filename without extension
                return Path.GetFileNameWithoutExtension(m_strFileName);
            }
        }
    }
}
