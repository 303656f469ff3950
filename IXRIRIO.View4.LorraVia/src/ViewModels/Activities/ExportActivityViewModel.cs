using System.Collections.ObjectModel;
using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model.Activities;
using IXRIRIO.View4.LorraVia.Resources;

namespace IXRIRIO.View4.LorraVia.ViewModels.Activities
{
    /// <summary>
    /// Base of the view models of the export activities: the activity, its translated name and the
    /// status entries shown below it.
    /// </summary>
    public abstract class ExportActivityViewModel : CNotifyPropertyChangedObject
    {
        public IExportActivity ExportActivity { get; }

        public string Header
        {
            get => m_header;
            private set => setProperty(ref m_header, value, nameof(Header));
        }

        public ObservableCollection<ExportActivityStatusInfoViewModel> StatusInfoObjects { get; } = new ObservableCollection<ExportActivityStatusInfoViewModel>();



        protected ExportActivityViewModel(IExportActivity a_exportActivity)
        {
            ExportActivity = a_exportActivity;

            OnInitialized();
        }



        /// <summary>
        /// Called once the activity is set; derived view models subscribe to its events here.
        /// </summary>
        protected virtual void OnInitialized()
        {
        }

        internal virtual void InitializeLanguageDependentStrings()
        {
            // The activity's name is the key of its text.
            Header = LorraViaResources.LanguageManager.getString(ExportActivity.name);
        }



        private string m_header;
    }
}
