 /*
  * Builds the WPF control for editing the media of the user database and keeps it connected to the
  * host data core. createGuiObject gets the service from CUserDatabaseService.GetInstance, wraps
  * it in a media view model and sets that model as the view's DataContext. It translates the view
  * now and again on every language change of the data core. It also forwards the service's
  * IsUserDatabaseModified changes to the data core's modified flag. Printing reports an empty
  * minimum size and draws nothing.
  */
 using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.Trovis5007_TV4.UserDatabase.Services;
using IXRIRIO.Trovis5007_TV4.UserDatabase.ViewModels;
using IXRIRIO.Trovis5007_TV4.UserDatabase.Views;
using IXRIRIO.TrovisCommonSIF;
using System.ComponentModel;
using System.Windows;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase
{
    public class CUserDatabaseMediaSIF_WPFGUI : CBaseSifWPFGui<CUserDatabaseMediaSIF>
    {
        protected override System.Windows.FrameworkElement createGuiObject()
        {
            CUserDatabaseService service = CUserDatabaseService.GetInstance(dataCore.applicationInfo, true);
            CUserDatabaseMediaViewModel viewModel = new CUserDatabaseMediaViewModel(service, dataCore);

            CUserDatabaseMediaView userDatabaseView = new CUserDatabaseMediaView
            {
                DataContext = viewModel
            };

            userDatabaseView.Loaded += (sender, e) =>
            {
                // Setting Height to NaN on load makes WPF size the control to its content,
                // replacing any fixed height.
                userDatabaseView.Height = double.NaN;
            };

            CMediaResources.languageResourceManager.setLanguage(dataCore.language);
            CMediaResources.languageResourceManager.translateObject(userDatabaseView);

            // The handler captures this view, so each call to createGuiObject adds one more
            // subscription that retranslates its own view.
            dataCore.LanguageChanged += (sender, e) =>
            {
                CMediaResources.languageResourceManager.setLanguage(dataCore.language);
                CMediaResources.languageResourceManager.translateObject(userDatabaseView);
            };

            service.PropertyChanged += UserDatabaseService_PropertyChanged;

            return userDatabaseView;
        }

        void UserDatabaseService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The cast requires the sender to be a CUserDatabaseService; only the service
            // subscribed in createGuiObject is attached here.
            CUserDatabaseService service = (CUserDatabaseService)sender;

            switch (e.PropertyName)
            {
                case "IsUserDatabaseModified":
                    dataCore.setModifiedFlag(service.IsUserDatabaseModified);
                    break;
                default:
                    break;
            }
        }

        public override object getMinPrintSize()
        {
            // An empty Size is a zero width and height minimum.
            return new Size();
        }

        public override void print(object a_graphics, object a_Rect)
        {
            //not supported by Trovis
        }
    }
}
