/*
 * Opens and closes a combo box's popup content list and keeps event subscriptions in step with the
 * open state. primaryClickEventHandler toggles the box, but open() unsubscribes it and close()
 * subscribes it again, so while open only the menu, its items or the popup scope can close it.
 * open() subscribes to the menu's close event, to each item's click and to the popup's scope
 * events, and close() undoes each subscription in the same order. Choosing a removable item closes
 * the box and then copies the item's index into selectedIndex. m_bIsOpen is the shared state that
 * every handler checks first.
 */
using IXRIRIO.GARNOTEC.CMenu;
using System;
using System.Collections.Generic;

namespace IXRIRIO.GARNOTEC
{
    public partial class CComboBox<T>
    {
        private void primaryClickEventHandler(object a_sender, EventArgs a_args)
        {
            if (!isOpen)
            {
                open();
            }
            else
            {
                close();
            }
        }

        private void contentListMenuClosedEventHandler(object a_sender, CMenuEventArgs a_args)
        {
            if (!isOpen)
            {
                return;
            }
            close();
        }

        private void contentListmenuItemPrimaryClickEventHandler(CMenuItem a_menuItem, EventArgs a_args)
        {
            if (!isOpen)
            {
                return;
            }
            close();

            // Selection is applied after closing, and only for CRemovableMenuItem entries; other
            // items just close the box.
            if (a_menuItem is CRemovableMenuItem removableItem)
                selectedIndex = removableItem.index;
        }

        public void open()
        {
            if (isOpen)
            {
                return;
            }
            // The field is written directly, so neither open() nor close() raises an isOpen change
            // notification.
            m_bIsOpen = true;
            primaryClickEvent -= primaryClickEventHandler;
            contentList.onMenuClosed += contentListMenuClosedEventHandler;

            // Only items in contentList at this moment get the click handler; close() unsubscribes
            // the items present at that later time.
            foreach (var menuItem in contentList.items)
            {
                menuItem.primaryClickEvent += contentListmenuItemPrimaryClickEventHandler;
            }

            contentListPopup.onScopeEntered += contentListPopupOnScopeEventHandlerEntered;
            contentListPopup.onScopeLeft += contentListPopupOnScopeEventHandlerLeft;
            contentListPopup.open();
        }

        public void close()
        {
            if (!isOpen)
            {
                return;
            }
            m_bIsOpen = false;
            primaryClickEvent += primaryClickEventHandler;
            contentList.onMenuClosed -= contentListMenuClosedEventHandler;

            foreach (var menuItem in contentList.items)
            {
                menuItem.primaryClickEvent -= contentListmenuItemPrimaryClickEventHandler;
            }

            contentListPopup.onScopeEntered -= contentListPopupOnScopeEventHandlerEntered;
            contentListPopup.onScopeLeft -= contentListPopupOnScopeEventHandlerLeft;
            contentListPopup.close();
        }

        public bool isOpen
        {
            get
            {
                return m_bIsOpen;
            }
            private set
            {
                if (m_bIsOpen != value)
                {
                    m_bIsOpen = value;
                    onPropertyChanged("isOpen");
                }
            }
        }

        private static void onDisplayStringBindingChanged(object a_sender, CBindingPropertyValueChangedEventArgs e)
        {
            // Runs only when the sender is a CUICombobox<T> and the property is a
            // CListBindingProperty; the raw value list is cast to List<CUIItem>, so a list of
            // another type throws InvalidCastException.
            if (!(a_sender is CUICombobox<T> a_uiCombobox) || !(e.bindingProperty is CListBindingProperty listBindungProperty))
            {
                return;
            }

            foreach (var uiItem in (List<CUIItem>)listBindungProperty.rawValueList)
            {
                if (!(uiItem is CRemovableMenuItem removableMenuItem))
                {
                    continue;
                }
                // Each removable item's text is refreshed from that item's own
                // listBoxItemDisplayStringProperty value.
                removableMenuItem.text = (string)uiItem.getValue(listBoxItemDisplayStringProperty);
            }
        }

        /// <summary>
        /// Scope entry updates isOpen directly, which raises a change without touching the handler
        /// subscriptions; scope exit closes the box so the subscriptions are restored.
        /// </summary>
        public void onScopeEntered(object sender)
        {
            isOpen = true;
            this.onScopeEntered();
        }

        public void onScopeLeft(object sender)
        {
            if (isOpen)
            {
                close();
                onPropertyChanged("isOpen");
            }
            this.onScopeLeft();
        }

        private bool m_bIsOpen;
    }
}
