/*
 * Extends the base layout control with three wizard entry types (wait animation, choice and media
 * player) and passes every other entry to the base class. A choice becomes radio buttons for up to
 * three table rows and a combo box above that. Each option is tagged with its entry id. Picking an
 * option writes that id to the choice table's currentValue, the value CTWizardLinkResolver returns
 * for names without "&", and then raises choiceChangedEvent. forceAllVisibletyConditionsToFalse
 * overrides visibility evaluation.
 */
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TWizard.DataModel;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.TWizard
{
    public class CTWizardUserPageControl : CBaseLayoutManagerControl
    {
        protected override System.Windows.FrameworkElement createFrameworkElement(CLayoutTableEntry a_entry, out bool a_bVolatile, out int a_nAddChildrenCount)
        {
            // Defaults for the three types handled here, none of which adds children; MediaPlayer
            // may set volatility below.
            a_bVolatile = false;
            a_nAddChildrenCount = 0;
            if (a_entry.layoutEntryType == CTWizardLayoutEntryType.WaitAnimation)
            {
                CWaitAnimation waitAnimation = new CWaitAnimation();
                waitAnimation.roundTime = (Int32)a_entry.Value.entryValue;

                return waitAnimation;
            }
            else if (a_entry.layoutEntryType == CTWizardLayoutEntryType.Choice)
            {
                if(a_entry.Value.entryValue == null)
                {
                    throw new Exception("Missing Choice Table");
                }

                CChoiceTable choiseTable = (CChoiceTable)a_entry.Value.entryValue;

                FrameworkElement choiceElement;
                // Row count selects the control: 3 rows give radio buttons, 4 or more give a combo
                // box.
                if (choiseTable.table.rowCount > 3)
                {
                    choiceElement = makeComboboxChoice(choiseTable, m_strImageDirectory);
                }
                else
                {
                    choiceElement = makeRadioComboxChoice(choiseTable, m_strImageDirectory);
                }

                // For radio buttons this checks the matching button. That raises Checked, which
                // writes the same id back and raises choiceChangedEvent while the element is still
                // being built.
                updateChoice(choiseTable, choiceElement);

                return choiceElement;
            }
            else if (a_entry.layoutEntryType == CTWizardLayoutEntryType.MediaPlayer)
            {
                CMediaPlayer mediaPlayer = new CMediaPlayer();

                setValueForFrameworkElement(mediaPlayer, a_entry);
                // Passes the resolver's volatility verdict on the raw path text to the base class.
                a_bVolatile = m_valueResolver.isVolatile(((CLString)a_entry.Value.entryValue).rawValue);

                return mediaPlayer;
            }

            return base.createFrameworkElement(a_entry, out a_bVolatile, out a_nAddChildrenCount);
        }

        protected override void setValueForFrameworkElement(FrameworkElement a_frameworkElement, CLayoutTableEntry a_entry)
        {
            if (a_entry.layoutEntryType == CTWizardLayoutEntryType.MediaPlayer)
            {
                string path = m_valueResolver.parseText(((CLString)a_entry.Value.entryValue).rawValue, true);
                
                if(path.ToLower().StartsWith("http://") == false && path.ToLower().StartsWith("https://") == false)
                    path = Path.Combine(m_strImageDirectory, path);

                ((CMediaPlayer)a_frameworkElement).openFile(path);
            }

            // Base handling still runs after the media file is opened.
            base.setValueForFrameworkElement(a_frameworkElement, a_entry);
        }

        private FrameworkElement makeRadioComboxChoice(CChoiceTable a_choiceTable, string a_strDirectory)
        {
            System.Windows.Controls.StackPanel panel = new System.Windows.Controls.StackPanel();
            // The table is kept on the panel so the Checked handler can reach it through the
            // button's parent.
            panel.Tag = a_choiceTable; 

            int panelCount;

            foreach (CLayoutTableEntry layoutTableEntry in a_choiceTable.layoutEntries)
            {
                FrameworkElement element = parseFrameworkElementEntry(layoutTableEntry, out panelCount);

                // Each option must come out as a single element: a nonzero panel count is
                // rejected, as is an entry that yields no element.
                if (panelCount != 0)
                {
                    throw new Exception("Panels without PanelTable or Decorator like Borders or scrollviewer are not allowed in a CHOICE.");
                }

                if(element == null)
                {
                    throw new ArgumentException(layoutTableEntry.layoutEntryType + " is not valid in a CHOICE");
                }

                // Buttons in the same panel with no GroupName form one WPF group, so checking one
                // unchecks the others.
                System.Windows.Controls.RadioButton radioButton = new RadioButton();
                radioButton.Margin = new System.Windows.Thickness(0, 0, 0, 10);
                radioButton.VerticalContentAlignment = VerticalAlignment.Center;

                radioButton.Checked += new System.Windows.RoutedEventHandler(ChoiceRadioButton_Checked);
                
                // The entry id is the value stored into currentValue when this option is picked.
                radioButton.Tag = layoutTableEntry.id;
                radioButton.Content = element;
                
                panel.Children.Add(radioButton);
            }

            return panel;
        }

        private void updateChoice(CChoiceTable a_choiceTable, FrameworkElement a_choiceElement)
        {
            if(a_choiceElement is StackPanel)
            {
                foreach (RadioButton radioButton in ((StackPanel)a_choiceElement).Children)
                {
                    // Only the button whose id equals currentValue is checked; if none matches,
                    // all stay unchecked.
                    radioButton.IsChecked = (Int32)(radioButton.Tag) == a_choiceTable.currentValue;
                }
            }

            if (a_choiceElement is ComboBox)
            {
                foreach(ComboBoxItem comboBoxItem in ((ComboBox)a_choiceElement).Items)
                {
                    // An item is selected only when its id equals currentValue; otherwise the
                    // current selection is left as it is.
                    if ((Int32)comboBoxItem.Tag == a_choiceTable.currentValue)
                    {
                        ((ComboBox)a_choiceElement).SelectedItem = comboBoxItem;
                    }
                }
            }
        }

        private void ChoiceRadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            RadioButton button = (RadioButton)sender;
            StackPanel stackPanel = (StackPanel)button.Parent;

            CChoiceTable table = stackPanel.Tag as CChoiceTable;

            table.currentValue = (Int32)(button.Tag);

            onChoiceChanged();
        }

        private FrameworkElement makeComboboxChoice(CChoiceTable a_choiceTable, string a_strDirectory)
        {
            System.Windows.Controls.ComboBox comboBox = new System.Windows.Controls.ComboBox();
            // Wired before items are added, so selecting the current item in the loop below
            // already raises SelectionChanged and writes the same id back.
            comboBox.SelectionChanged += new SelectionChangedEventHandler(combobox_SelectionChanged);
            comboBox.Tag = a_choiceTable;
            
            int panelCount;

            foreach (CLayoutTableEntry layoutTableEntry in a_choiceTable.layoutEntries)
            {
                FrameworkElement element = parseFrameworkElementEntry(layoutTableEntry, out panelCount);

                if (panelCount != 0)
                    throw new Exception("Panels without PanelTable or Decorator like Borders or scrollviewer are not allowed in a CHOICE.");

                if (element == null)
                    throw new ArgumentException(layoutTableEntry.layoutEntryType + " is not valid in a CHOICE");

                System.Windows.Controls.ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.Margin = new System.Windows.Thickness(0, 2, 0, 2);
                comboBoxItem.Tag = layoutTableEntry.id;
                comboBoxItem.Content = element;
                comboBox.Items.Add(comboBoxItem);

                if (layoutTableEntry.id == a_choiceTable.currentValue)
                {
                    comboBox.SelectedItem = comboBoxItem;
                }
            }

            return comboBox;
        }

        private void combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            // Reads the int id tagged on the selected item; every item built above carries one.
            int id = (Int32)(((ComboBoxItem)comboBox.SelectedItem).Tag);

            CChoiceTable choiceTable = ((CChoiceTable)comboBox.Tag);

            choiceTable.currentValue = id;

            onChoiceChanged();
        }

        private void onChoiceChanged()
        {
            choiceChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler choiceChangedEvent;

        public bool forceAllVisibletyConditionsToFalse { get; set; }

        protected override void updateVisiblityConditions()
        {
            // When forced, every inherited visibility condition is set to false instead of being
            // evaluated by the base class.
            if (forceAllVisibletyConditionsToFalse)
            {
                foreach (CConditionEvaluator conditionEvaluator in m_visibilityConditions)
                {
                    conditionEvaluator.setCurrentValue(false);
                }
            }
            else
            {
                base.updateVisiblityConditions();
            }
        }
    }
}
