/*
 * Hosts the add-on inside the host application and hands it one docked window. It offers no menu,
 * tool bar or list-view column items, because those lists return null. setDatabase has to run
 * before addOnWindows is read, since m_window is only created there. It also keeps the add-on's
 * language manager in step with the database language.
 */
using IXRIRIO.Common;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace IXRIRIO.View4.LorraVia
{
    public class LorraVia : ITV4AddOn
    {
        public static Version AddOnVersion { get; } = Assembly.GetExecutingAssembly().GetName().Version;

        private LorraViaWindow m_window;

        /// <summary>
        /// A new one-element array is built on each read; before setDatabase runs, its only entry
        /// is null.
        /// </summary>
        public IList<IAddOnWindow> addOnWindows => new IAddOnWindow[] { m_window };

        public IList<IAddOnMenuItem> addOnMenuItems => null;

        public IList<IAddOnToolBarItem> addOnToolBarItems => null;

        public IList<IAddOnListViewColumn> addOnListViewColumns => null;

        public void setDatabase(IBaseDatabase a_baseDatabase)
        {
            // Parse returns null when no /LorraVia argument is present, and the window then opens
            // without an automatic export.
            var addOnCommandLineArguments = LorraViaCommandLineArguments.Parse(Environment.GetCommandLineArgs());

            Resources.LorraViaResources.LanguageManager.setLanguage(a_baseDatabase.language);
            a_baseDatabase.languageChangedEvent += (sender, e) => Resources.LorraViaResources.LanguageManager.setLanguage(a_baseDatabase.language);

            m_window = new LorraViaWindow(a_baseDatabase, addOnCommandLineArguments);
        }

        public static string GetAddOnVersionText(int a_fieldCount = 3) => $"v.{AddOnVersion.ToString(a_fieldCount)}";

        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {

        }

        public void startAddOn()
        {

        }

        public void startAddOnsCompleted()
        {

        }
    }
}
