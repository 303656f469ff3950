namespace IXRIRIO.Common.Controls
{
    using System;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Split button built on MenuItem: the button part raises Click on the selected menu entry,
    /// while the toggle and popup parts show the full item list. Template parts are looked up by
    /// the names below and each may be absent.
    /// </summary>
    public class CSplitButton : MenuItem
    {
        private const string A_STRBUTTONDROPDOWNBUTTONNAME    = "PART_DropDownButton";
        private const string A_STRBUTTONDROPDOWNPOPUPPARTNAME = "PART_DropDownPopup";
        private const string A_STRTOGGLEBUTTONPARTNAME        = "PART_DropDownToggleButton";

        /// <summary>
        /// Represents the Dependency Property for the button visibility.
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = Visibility Property
        /// </remarks>
        public static readonly DependencyProperty buttonContentVisibilityProperty = DependencyProperty.Register("buttonContentVisibility", typeof(Visibility), typeof(CSplitButton), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Represents the Dependency Property for the button image visibility.
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = Visibility Property
        /// </remarks>
        public static readonly DependencyProperty buttonImageVisibilityProperty = DependencyProperty.Register("buttonImageVisibility", typeof(Visibility), typeof(CSplitButton), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Represents the Dependency Property for the split button icon source.
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = <see cref="ImageSource"/>
        /// Type: <see cref="Image"/>
        /// </remarks>
        public static readonly DependencyProperty iconSourceProperty = DependencyProperty.Register("iconSource", typeof(ImageSource), typeof(CSplitButton));

        /// <summary>
        /// Represents the Dependency Property for the split button icon style.
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = <see cref="Style"/>
        /// Type: <see cref="Image"/>
        /// </remarks>
        public static readonly DependencyProperty iconStyleProperty = DependencyProperty.Register("iconStyle", typeof(Style), typeof(CSplitButton));

        /// <summary>
        /// Represents the Dependency Property for the selected index to the split button menu items array.
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = int
        /// </remarks>
        public static readonly DependencyProperty selectedIndexProperty = DependencyProperty.Register("selectedIndex", typeof(int), typeof(CSplitButton), new PropertyMetadata(-1, selectedIndex_Changed));

        /// <summary>
        /// Represents the Dependency Property for the selected item of the split button menu items array.
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = <see cref="MenuItem"/>
        /// </remarks>
        public static readonly DependencyProperty selectedItemProperty = DependencyProperty.Register("selectedItem", typeof(MenuItem), typeof(CSplitButton), new PropertyMetadata(selectedItem_Changed));

        /// <summary>
        /// Indexes Items directly, so a new value outside 0..Count-1 throws. An entry that is not a
        /// MenuItem is represented by the MenuItem container generated for it in the drop-down, so
        /// clicking the main button runs what choosing the entry there runs. Until that container
        /// is generated (the drop-down has not been shown yet) a new MenuItem whose Header is the
        /// raw entry stands in, with no handlers; PrepareContainerForItemOverride replaces it with
        /// the container. selectedItem is never set to null here.
        /// </summary>
        private static void selectedIndex_Changed(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_changedEventArgs)
        {
            CSplitButton splitButton = (CSplitButton)a_dependencyObject;
            Object item = splitButton.Items[(Int32)a_changedEventArgs.NewValue];
            splitButton.selectedItem = item as MenuItem ?? splitButton.ItemContainerGenerator.ContainerFromIndex((Int32)a_changedEventArgs.NewValue) as MenuItem;
            if (splitButton.selectedItem == null)
            {
                splitButton.selectedItem = new MenuItem { Header = item };
            }
        }

        /// <summary>
        /// Copies the icon only when the selected item's Icon is an Image. Any other icon content,
        /// or no selection, clears both iconSource and iconStyle.
        /// </summary>
        private static void selectedItem_Changed(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_changedEventArgs)
        {
            CSplitButton splitButton = (CSplitButton)a_dependencyObject;
            Image iconImage = splitButton.selectedItem == null ? null : splitButton.selectedItem.Icon as Image;
            splitButton.iconSource = iconImage != null ? iconImage.Source : null;
            splitButton.iconStyle = iconImage != null ? iconImage.Style : null;
        }

        private System.Windows.Controls.Button m_dropDownButton;
        private System.Windows.Controls.Primitives.ToggleButton m_dropDownToggleButton;
        private System.Windows.Controls.Primitives.Popup m_dropDownPopup;

        static CSplitButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CSplitButton), new FrameworkPropertyMetadata(typeof(CSplitButton)));
        }

        /// <summary>
        /// Generated containers are plain MenuItems that take ItemContainerStyle when one is set,
        /// so they look like items that are their own container.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            MenuItem menuItemContainer = new MenuItem();

            if (ItemContainerStyle != null)
            {
                menuItemContainer.Style = ItemContainerStyle;
            }

            return menuItemContainer;
        }

        /// <summary>
        /// Handlers are attached here, so an item that passes this check more than once gets its
        /// handlers attached more than once.
        /// </summary>
        protected override Boolean IsItemItsOwnContainerOverride(Object a_sender)
        {
            if (a_sender is MenuItem)
            {
                ((MenuItem)a_sender).IsEnabledChanged += splitButtonMenuItems_IsEnabledChanged;
                ((MenuItem)a_sender).Click += splitButtonMenuItems_Click;
            }
            return a_sender is MenuItem;
        }

        public override void OnApplyTemplate()
        {
            // Selection and image visibility are computed before the parts are fetched, and they
            // do not depend on the parts.
            determineItemChanges();

            m_dropDownButton = GetTemplateChild(A_STRBUTTONDROPDOWNBUTTONNAME) as System.Windows.Controls.Button;
            m_dropDownToggleButton = GetTemplateChild(A_STRTOGGLEBUTTONPARTNAME) as System.Windows.Controls.Primitives.ToggleButton;
            m_dropDownPopup = GetTemplateChild(A_STRBUTTONDROPDOWNPOPUPPARTNAME) as System.Windows.Controls.Primitives.Popup;

            // These are attached on every template application, so applying a template again adds
            // duplicate handlers.
            IsEnabledChanged += splitButton_IsEnabledChanged;
            PreviewKeyDown   += splitButton_PreviewKeyDown;

            if (m_dropDownButton != null)
            {
                m_dropDownButton.Click += dropDownButton_Click;
            }

            base.OnApplyTemplate();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs a_collectionChangedEventArgs)
        {
            base.OnItemsChanged(a_collectionChangedEventArgs);
            // When the last item is removed, selection is not recomputed, and selectedIndex keeps
            // its old value.
            if (Items.Count == 0 && a_collectionChangedEventArgs.Action == NotifyCollectionChangedAction.Remove)
            {
                return;
            }
            // With no selection yet, index 0 is chosen first. Then determineItemChanges may move
            // it to the first enabled UIElement.
            if (Items.Count > 0 && selectedIndex < 0)
            {
                selectedIndex = 0;
            }
            determineItemChanges();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject a_dependencyObject, Object a_item)
        {
            base.PrepareContainerForItemOverride(a_dependencyObject, a_item);
            MenuItem menuItem = a_dependencyObject as MenuItem;
            // Only generated containers get a Header and the enabled handler here; items that are
            // their own container were hooked in IsItemItsOwnContainerOverride. Generated
            // containers get no Click handler, so clicking them does not uncheck the toggle. The
            // container of the selected entry replaces the stand-in made by selectedIndex_Changed.
            if (!ReferenceEquals(a_dependencyObject, a_item) && menuItem != null)
            {
                menuItem.Header = a_item;
                menuItem.IsEnabledChanged += splitButtonMenuItems_IsEnabledChanged;
                if (ItemContainerGenerator.IndexFromContainer(menuItem) == selectedIndex)
                {
                    selectedItem = menuItem;
                }
            }
        }

        /// <summary>
        /// The main button part never runs its own action; it forwards the click to the selected
        /// entry.
        /// </summary>
        private void dropDownButton_Click(Object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            if (selectedItem != null)
            {
                selectedItem.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            }
        }

        /// <summary>
        /// Selects the first enabled item and updates the visibility of the button image.
        /// </summary>
        public void determineItemChanges()
        {
            // Scanning stops at the first non-UIElement entry without changing the selection. If
            // no UIElement is enabled, selectedIndex keeps its previous value.
            foreach (Object item in Items)
            {
                if (!(item is UIElement))
                {
                    Int32 index = Items.IndexOf(item);
                    break;
                }
                if (((UIElement)item).IsEnabled)
                {
                    selectedIndex = Items.IndexOf(item);
                    break;
                }
            }

            // The image shows only when the selected entry supplied an Image icon.
            if (iconSource == null)
            {
                buttonImageVisibility = Visibility.Collapsed;
                return;
            }
            buttonImageVisibility = Visibility.Visible;
        }

        private void splitButton_IsEnabledChanged(Object a_sender, DependencyPropertyChangedEventArgs a_propertyChangedEventArgs)
        {
            // The popup part may be absent from the template.
            if (m_dropDownPopup != null)
            {
                m_dropDownPopup.IsOpen = false;
            }
        }

        private void splitButton_PreviewKeyDown(Object a_sender, KeyEventArgs a_keyEventArgs)
        {
            // Return or Space runs the selected entry. Up or Down opens the popup, and Left or
            // Right closes it. The arrow keys do nothing when the popup part is absent.
            if (a_keyEventArgs.Key == Key.Return || a_keyEventArgs.Key == Key.Space)
            {
                if (selectedItem != null)
                {
                    selectedItem.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                }
            }
            if (m_dropDownPopup != null && (a_keyEventArgs.Key == Key.Up || a_keyEventArgs.Key == Key.Down))
            {
                m_dropDownPopup.IsOpen = true;
            }
            if (m_dropDownPopup != null && (a_keyEventArgs.Key == Key.Right || a_keyEventArgs.Key == Key.Left))
            {
                m_dropDownPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Unchecking the toggle part closes the drop-down after an entry is clicked.
        /// </summary>
        private void splitButtonMenuItems_Click(Object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            if (m_dropDownToggleButton != null)
            {
                m_dropDownToggleButton.IsChecked = false;
            }
        }

        private void splitButtonMenuItems_IsEnabledChanged(Object a_sender, DependencyPropertyChangedEventArgs a_propertyChangedEventArgs)
        {
            // Any item that becomes enabled or disabled can change which entry is first enabled,
            // so the selection is recomputed.
            if (Items.Count == 0)
            {
                return;
            }
            determineItemChanges();
        }

        /// <summary>
        /// Represents the Dependency Property for the button visibility.
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = Visibility Property
        /// </remarks>
        public Visibility buttonContentVisibility
        {
            get { return (Visibility)GetValue(buttonContentVisibilityProperty); }
            set { SetValue(buttonContentVisibilityProperty, value); }
        }

        /// <summary>
        /// Represents the Dependency Property for the button image visibility.
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = Visibility Property
        /// </remarks>
        public Visibility buttonImageVisibility
        {
            get { return (Visibility)GetValue(buttonImageVisibilityProperty); }
            set { SetValue(buttonImageVisibilityProperty, value); }
        }

        /// <summary>
        /// Represents the Dependency Property for the split button icon source.
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = <see cref="ImageSource"/>
        /// Type: <see cref="System.Windows.Controls.Image"/>
        /// </remarks>
        public ImageSource iconSource
        {
            get { return (ImageSource)GetValue(iconSourceProperty); }
            private set { SetValue(iconSourceProperty, value); }
        }

        /// <summary>
        /// Represents the Dependency Property for the split button icon style.
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = <see cref="Style"/>
        /// Type: <see cref="System.Windows.Controls.Image"/>
        /// </remarks>
        public Style iconStyle
        {
            get { return (Style)GetValue(iconStyleProperty); }
            private set { SetValue(iconStyleProperty, value); }
        }

        /// <summary>
        /// Represents the Dependency Property for the selected index to the split button menu items array.
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = int
        /// </remarks>
        public int selectedIndex
        {
            get { return (Int32)GetValue(selectedIndexProperty); }
            private set { SetValue(selectedIndexProperty, value); }
        }

        /// <summary>
        /// Represents the Dependency Property for the selected item of the split button menu items array.
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = <see cref="MenuItem"/>
        /// </remarks>
        public MenuItem selectedItem
        {
            get { return (MenuItem)GetValue(selectedItemProperty); }
            private set { SetValue(selectedItemProperty, value); }
        }
    }
}
