using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;

// das Konzept lautet:
// translateControl(control)
// - control.text auf "ressourcenkonom" setzen
// - alle untergeordneten controls mit translateControl bearbeiten
// - alle toolstripitems mit translateToolStrip bearbeiten 

// translateToolStrip(toolstripitem)
// - toolstripitem.text auf "ressourcenkonom" setzen
// - alle untergeordneten controls mit translateControl bearbeiten


namespace IXRIRIO.ResourceManager
{
    ///<summary>
    /// The language resource manager deal class
    ///</summary>
    [DebuggerDisplay("Quelle = {sourceDebug}; Ak.Sprache = {currentLanguage}; Sprachen = {availableLangDebug}")]
    public class CLanguageResourceManager : CBaseLanguageResourceManager
    {


        // Konstruktor
        public CLanguageResourceManager(CTurboDataTable a_LanguageTable): base(a_LanguageTable)
        {
        }

        // Konstruktor
        public CLanguageResourceManager(string a_strXMLFile)
        {
            // Only a missing file is caught and reported. Any other load error reaches the caller.
            // After the message box, construction still completes.
            try
            {
                loadFromXMLFile(a_strXMLFile);
            }
            catch (FileNotFoundException lExc)
            {
                MessageBox.Show(lExc.Message,
                    "Error",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1);
            }
        }


		public void initForm(Form a_Form)
		{
			translateControl(a_Form);
		}
		/// <summary>
		/// This overload accepts any control, such as a user control or panel. Its result is the
		/// same as the Form overload.
		/// </summary>
		public void initForm(Control a_Form)
		{
			translateControl(a_Form);
		}


		#region private function
		/// <summary>
		/// Setzt den Text des Controls aus der Sprachdatei (Key = Name des Controls),
		/// sofern dort ein Eintrag vorhanden ist, und übersetzt alle untergeordneten Elemente.
		/// </summary>
		/// <param name="a_Control"></param>
		private void translateControl(Control a_Control)
		{
			// Unnamed controls keep their text, but their children are still translated below.
			if (a_Control.Name != "")
			{
				String lkey = a_Control.Name;

				string lString = getString(lkey, true);

				// Null means the table has no entry, so the designer text stays. An empty string
				// from the table would still overwrite it.
				if (lString != null)
				{
					a_Control.Text = lString;
				}

			} // fi aController.name != ""


			// suche nach allen IList Subcontrol Elemente
			// d.h. Elemente wie Controlcollection und Toolstripitemcollection 
			PropertyInfo[] lProp = a_Control.GetType().GetProperties();

			foreach (PropertyInfo lPrinfo in lProp)
			{
				// Reflection walks every readable public property whose type implements IList, so
				// Controls, Items and DropDownItems are all reached without naming them. This is
				// how menu and toolbar items get visited from their owning control.
				if (lPrinfo.PropertyType.GetInterface("IList") != null &&
					lPrinfo.CanRead &&
					!(a_Control is ListView && ((ListView) a_Control).VirtualMode &&
					  lPrinfo.Name != "Controls"))
				{
					// nimm die Liste
					IList lList = (IList) lPrinfo.GetValue(a_Control, null);

					if (lList != null)
					{
						// gehe die einzelnen Elemente der Liste durch
						foreach (object a_item in lList)
						{
							if (a_item is Control)
							{
								translateControl((Control) a_item);
							}
							// Both type checks run independently, so an element is dispatched by
							// each type it matches.
							if (a_item is ToolStripItem)
							{
								translateToolStrip((ToolStripItem) a_item);
							}
						} // foreach object

					} // if lList not null
					// else nix machen 

				} // if lPrinfo.PropertyType.GetInterface("IList") != null
			} // foreach(PropertyInfo

		} // end private void translateControl(Control a_Control)


		/// <summary>
		/// Translate ToolStrip Elment
		/// <param name="a_toolStripItem"></param>
		/// </summary>
		private void translateToolStrip(ToolStripItem a_toolStripItem)
		{

			// The item text is replaced only when the item already shows text, so image-only items
			// stay without text even if the table has an entry for them.
			if (a_toolStripItem.Text !="" && a_toolStripItem.Name != "")
			{
				String lKeyText = a_toolStripItem.Name;

				string lStringText = getString(lKeyText, true);

				if (lStringText != null)
				{
					a_toolStripItem.Text = lStringText;
				}
			}

			if (a_toolStripItem.ToolTipText !="" && a_toolStripItem.Name != "")
			{
				// The tooltip key is the item name plus a suffix, e.g. "btnSave" becomes
				// "btnSave_ToolTip". It is looked up only when the designer set a tooltip.
				String lKeyToolTip = a_toolStripItem.Name + "_ToolTip";

				// Gibt es einen ToolTip?
				String lStringToolTip = getString(lKeyToolTip, true);

				if (lStringToolTip != null)
				{
					a_toolStripItem.ToolTipText = lStringToolTip;
				}
			}

			// suche nach allen IList Subcontrol elements
			// d.h. Elements wie ControlCollection 
			PropertyInfo[] lProp = a_toolStripItem.GetType().GetProperties();

			foreach (PropertyInfo lPrinfo in lProp)
			{
				if (lPrinfo.PropertyType.GetInterface("IList") != null &&
					lPrinfo.CanRead)
				{
					// nimm die Liste
					IList lList = (IList) lPrinfo.GetValue(a_toolStripItem, null);


					if (lList != null)
					{
						// gehe die einzelnen Elemente der Liste durch
						foreach (object a_item in lList)
						{
							if (a_item is Control)
							{
								translateControl((Control) a_item);
							}
							if (a_item is ToolStripItem)
							{
								translateToolStrip((ToolStripItem) a_item);
							}
						} // foreach object

					} // if lList not null
					  // else nix machen 

				} // if lPrinfo.PropertyType.GetInterface("IList") != null
			} // foreach(PropertyInfo
		}
		#endregion

    } //  end of class CLanguageResourceManager : CBaseLanguageResourceManager
} // end of namespace IXRIRIO.ResourceManager
