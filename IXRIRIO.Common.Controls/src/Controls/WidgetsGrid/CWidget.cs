namespace IXRIRIO.Common.Controls.WidgetsGrid
{
    using IXRIRIO.BaseResourceManager;
    using IXRIRIO.Common.Languages;
    using IXRIRIO.Common.TypeExtensions;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Base class for hosted widgets. It carries grid spans, a per-instance id and a title that may
    /// be a resource key, and it must be disposed to detach from the static language event.
    /// </summary>
    public abstract class CWidget : UserControl, IDisposable, INotifyPropertyChanged, IWidget
    {
        /// <summary>
        /// A new id is created per instance and is never persisted, so it differs on every run.
        /// </summary>
        private readonly Guid GUID = Guid.NewGuid();
        private String m_strName;

        /// <summary>
        /// Initializes a new <see cref="CWidget"/> instance.
        /// </summary>
        protected CWidget() : base() {}

        public int columnSpan
        {
            get;
            set;
        }

        public Guid guid
        {
            get { return GUID; }
        }

        public CBaseLanguageResourceManager languageResourceManager
        {
            get;
            set;
        }

        public Int32 rowSpan
        {
            get;
            set;
        }

        /// <summary>
        /// A title starting with "$" is a resource key: "$Dashboard" looks up "Dashboard". Without
        /// a resource manager the raw string, "$" included, is returned.
        /// </summary>
        public String title
        {
            get
            {
                if (!String.IsNullOrEmpty(m_strName))
                {
                    if (m_strName.StartsWith("$") && languageResourceManager != null)
                    {
                        return languageResourceManager.getString(m_strName.Substring(1));
                    }
                    else
                    {
                        return m_strName;
                    }
                }
                return String.Empty;
            }
            set
            {
                // PropertyChanged is raised only when the stored string changes, even though the
                // returned text can still vary with the language.
                if (value != m_strName)
                {
                    m_strName = value;
                    raisePropertyChangedEvent("title");
                }
            }
        }

        [DebuggerStepThrough]
        private void CLanguageManager_LanguageChanged(Object sender, EventArgs e)
        {
            // The handler forwards to the dispatcher, because the language event may be raised off
            // the UI thread.
            Dispatcher.managedBeginInvoke(new Action(onLanguageChanged));
        }

        /// <summary>
        /// Provides a secondary, user-defined destructor. In addition to the finalizer, 
        /// this destructor will run when an object's Dispose method is called. 
        /// This override method is called by the object's Dispose method, before it does any clean-up. 
        /// The method is intended for clean-up that must occur before the object is garbage collected.
        /// </summary>
        ///
        /// <method cref="CWidget.Dispose()">CWidget.Dispose()</method>
        protected virtual void DisposeOverride() { }

        /// <summary>
        /// Called when the language changed.
        /// </summary>
        protected virtual void onLanguageChanged()
        {
            // Raising PropertyChanged for "title" makes bindings read the title again, so they get
            // the text for the new language.
            raisePropertyChangedEvent("title");
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // The subscription is on a static event, so the widget stays reachable until Dispose
            // removes this handler.
            LanguageManager.LanguageChanged += new EventHandler(CLanguageManager_LanguageChanged);
        }

        /// <summary>
        /// Releases all resources held by an instance of the <see cref="CWidget"/> class.
        /// </summary>
        ///
        /// <method cref="CWidget.DisposeOverride()">CWidget.DisposeOverride()</method>
        /// <method cref="CWidget.Dispose()">CWidget.Dispose()</method>
        public void Dispose()
        {
            // This removes an equal delegate built from the same instance method, which detaches
            // the handler added in OnInitialized.
            LanguageManager.LanguageChanged -= new EventHandler(CLanguageManager_LanguageChanged);

            DisposeOverride();
        }


        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's <see cref="CWidget.PropertyChanged"/> event.
        /// </summary>
        /// 
        /// <param name="a_strPropertyName">The property that has a new value.</param>
        protected void raisePropertyChangedEvent(String a_strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strPropertyName));
            }
        }

        /// <summary>
        /// Warns the developer if this object does not have
        /// a public property with the specified name. This 
        /// method does not exist in a Release build.
        /// </summary>
        /// <param name="a_strPropertyName">The property name to verify.</param>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private void verifyPropertyName(String a_strPropertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[a_strPropertyName] == null)
            {
                throw new Exception("Invalid property name: " + a_strPropertyName);
            }
        }
    }
}
