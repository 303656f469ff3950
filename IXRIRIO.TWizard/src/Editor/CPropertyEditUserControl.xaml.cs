/*
 * Edits the property list of one layout table entry and keeps a second list of the property types
 * that can still be added. Whenever layoutTableEntry is set, a property is added through the combo
 * box or a row's delete button removes one, updateAvailableProperties rebuilds that list. The
 * rebuilt list holds the entry type's supported types, minus highlight and minus the types already
 * present. Other handlers write property values directly: a toggle switches a value between "{}"
 * and an empty string, and text-decoration check boxes join their checked tags into a comma list.
 */
#define PORTABLE

using IXRIRIO; 
using System.ComponentModel; 
using System.Collections.Generic; 
using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Controls.Primitives; 
using IXRIRIO.BaseLayoutEngine.DataModel; 
using IXRIRIO.CommonWPFControls; 
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace IXRIRIO.TWizard.Editor
{
    public partial class CPropertyEditUserControl : UserControl
    {
        /// <summary>
        /// Each change of the bound entry rebuilds availableProperties through the change callback,
        /// so the add choices match the entry that is now bound.
        /// </summary>
        public static readonly DependencyProperty layoutTableEntryProperty = DependencyProperty.Register("layoutTableEntry",
                                                                                                          typeof(CLayoutTableEntry),
                                                                                                          typeof(CPropertyEditUserControl),
                                                                                                          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(layoutTableEntryPropertyChangedCallback)));

        public static readonly DependencyProperty availablePropertiesProperty = DependencyProperty.Register("availableProperties",
                                                                                                          typeof(IList<CPropertyType>),
                                                                                                          typeof(CPropertyEditUserControl),
                                                                                                          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        private static void layoutTableEntryPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CPropertyEditUserControl control = d as CPropertyEditUserControl;
            control.updateAvailableProperties();
        }


        /// <summary>
        /// Built fresh by reflection on each read: every public static property of Colors whose
        /// type is Color contributes its name, such as "Red".
        /// </summary>
        public IList<string> namedColors
        {
            get
            {
                List<string> result = new List<string>();
                foreach (System.Reflection.PropertyInfo p in typeof(System.Windows.Media.Colors).GetProperties(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public))
                {
                    if (p.PropertyType == typeof(System.Windows.Media.Color))
                    {
                        Color color = (Color)p.GetValue(null, null);
                        result.Add(p.Name);
                    }
                }
                return result;
            }
        }


        public CLayoutTableEntry layoutTableEntry
        {
            get
            {
                return (CLayoutTableEntry)this.GetValue(layoutTableEntryProperty);
            }
            set
            {
                this.SetValue(layoutTableEntryProperty, value);
            }
        }

        public IList<CPropertyType> availableProperties
        {
            get
            {
                return (IList<CPropertyType>)this.GetValue(availablePropertiesProperty);
            }
            set
            {
                this.SetValue(availablePropertiesProperty, value);
            }
        }

        public CPropertyEditUserControl()
        {
            InitializeComponent();
            // Set once after InitializeComponent to an ObservableCollection, so
            // updateAvailableProperties clears and refills this same instance and bound views
            // follow each change.
            availableProperties = new ObservableCollection<CPropertyType>();
        }

        private void m_ctrlDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            CProperty currentProperty = (sender as Button).DataContext as CProperty;
            layoutTableEntry.properties.Remove(currentProperty);
            updateAvailableProperties();
        }

        private void updateAvailableProperties()
        {
            // Example: if the entry type supports highlight, X and Y and the entry already has a Y
            // property, the list ends up holding only X.
            availableProperties.Clear();
            foreach (CPropertyType propertyType in layoutTableEntry.layoutEntryType.supportedPropertyTypes)
            {
                // highlight is never offered here, even when the entry type supports it.
                if (propertyType == CPropertyType.highlight)
                    continue;
                bool add = true;
                // One existing property of the same type is enough to exclude a type, so a type
                // already present is never offered a second time.
                foreach (CProperty p in layoutTableEntry.properties)
                {
                    if (p.propertyType == propertyType)
                    {
                        add = false;
                        break;
                    }
                }
                if (add)
                {
                    availableProperties.Add(propertyType);
                }
            }
        }

        private void m_ctrlAddCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Refilling the list after an add clears the combo box's items, which can raise this
            // handler again with nothing selected; the null check ends that pass.
            if (m_ctrlAddCombobox.SelectedItem == null)
                return;
            // After the new property is added, its type drops out of availableProperties on the
            // rebuild that follows.
            CProperty newProperty = layoutTableEntry.generateNewProperty((CPropertyType)m_ctrlAddCombobox.SelectedItem);
            layoutTableEntry.properties.Add(newProperty);
            updateAvailableProperties();
        }


        private void m_ctrlFunctionToogleButton_Click(object sender, RoutedEventArgs e)
        {
            CProperty currentProperty = (sender as ToggleButton).DataContext as CProperty;
            if (true == (sender as ToggleButton).IsChecked)
            {
                // A checked toggle stores "{}" and an unchecked one an empty string, and the
                // default view of properties is refreshed so the rows are redrawn with the new
                // value.
                currentProperty.Value = "{}";
                CollectionViewSource.GetDefaultView(layoutTableEntry.properties).Refresh();
            }
            else
            {
                currentProperty.Value = "";
                CollectionViewSource.GetDefaultView(layoutTableEntry.properties).Refresh();
            }
        }


        private void TextDecorationsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CProperty currentProperty = (sender as CheckBox).DataContext as CProperty;
            string value = "";

            // Rebuilds the whole value from every check box in the nearest StackPanel ancestor
            // instead of changing one part. Each checked box with a Tag adds its tag text,
            // separated by commas. Checked tags "Underline" and "Strikethrough" give
            // "Underline,Strikethrough".
            foreach (CheckBox f in ((StackPanel)(sender as CheckBox).getLogicalParentByType(typeof(StackPanel))).Children)
            {

                if (f.Tag != null && f.IsChecked == true)
                {
                    if (value.Length > 0)
                        value += ",";
                    value += f.Tag.ToString();
                }
            }
            // The value is written even when nothing is checked, so clearing every box stores an
            // empty string.
            currentProperty.Value = value;

        }


    }
}
