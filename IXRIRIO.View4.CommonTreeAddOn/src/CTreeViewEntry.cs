using System.Windows;
using System.Windows.Media;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.CommonTreeAddOn
{
    /// <summary>
    /// Element for representing a item of a TreeView, similar to a listbox item
    /// </summary>
    public class CTreeViewEntry : DependencyObject
    {
        /// <summary>
        /// Tooltip display time in milliseconds: 2000 plus 150 per character. For example, 10
        /// characters give 3500.
        /// </summary>
        private const int TOOL_TIP_DURATION_PER_CHAR = 150;
        private const int TOOL_TIP_MIN_DELAY = 2000;

        /// <summary>
        /// This dependency property stores if this item is visible or not.
        /// Since hiding an item from the treeview is not possible we hide it with alternative ways like making it a cinvisible pixel in size at max.
        /// </summary>
        public static readonly DependencyProperty isItemVisibleProperty = DependencyProperty.Register("isItemVisible", typeof(bool), typeof(CTreeViewEntry));

        /// <summary>
        /// This dependency property defines the name of this item
        /// </summary>
        public static readonly DependencyProperty nameProperty = DependencyProperty.Register("name", typeof(string), typeof(CTreeViewEntry));

        /// <summary>
        /// This dependency property defines the duration of the tooltip
        /// </summary>
        public static readonly DependencyProperty toolTipDurationProperty = DependencyProperty.Register("toolTipDuration", typeof(int), typeof(CTreeViewEntry));

        /// <summary>
        /// Changing the help text recalculates the tooltip duration and separator.
        /// </summary>
        public static readonly DependencyProperty helpProperty = DependencyProperty.Register("help", typeof(string), typeof(CTreeViewEntry), new PropertyMetadata("",
            new PropertyChangedCallback((o, a) =>
            {
                var item = (CTreeViewEntry) o;
                item.updateToolTipInfos();
            })));

        /// <summary>
        /// This dependency property defines if the separation line of the tooltip is visible or not
        /// </summary>
        public static readonly DependencyProperty showToolTipSeparatorProperty = DependencyProperty.Register("showToolTipSeparator", typeof(Visibility), typeof(CTreeViewEntry));

        /// <summary>
        /// This dependency property defines the tooltip caused by helper plugins like the AlignmentPlugin
        /// </summary>
        public static readonly DependencyProperty flashToolTipProperty = DependencyProperty.Register("flashToolTip", typeof(string), typeof(CTreeViewEntry), new PropertyMetadata("",
            new PropertyChangedCallback((o, a) =>
            {
                var item = (CTreeViewEntry) o;
                item.updateToolTipInfos();
            })));

        /// <summary>
        /// This dependency property defines if this item is invalid or not. An invalid symbol is shown in this case.
        /// </summary>
        public static readonly DependencyProperty isInvalidProperty = DependencyProperty.Register("isInvalid", typeof(bool), typeof(CTreeViewEntry));

        /// <summary>
        /// This dependency property defines if this item has an error message. A symbol for this is visualised in this case.
        /// </summary>
        public static readonly DependencyProperty hasErrorMessageProperty = DependencyProperty.Register("hasErrorMessage", typeof(bool), typeof(CTreeViewEntry));

        /// <summary>
        /// This dependency property defines if this item is a root node. This means it has no direct parent this item has no line from its 
        /// upper direction.
        /// </summary>
        public static readonly DependencyProperty isRootNodeProperty = DependencyProperty.Register("isRootNode", typeof(bool), typeof(CTreeViewEntry));

        /// <summary>
        /// This dependency property defines if the background should be flashing in a given color
        /// </summary>
        public static readonly DependencyProperty flashBrushProperty = DependencyProperty.Register("flashBrush", typeof(Brush), typeof(CTreeViewEntry));

        /// <summary>
        /// This constructor is assigned to a tree node item upon creation. It is stored a reference the tree node
        /// and the properties are initialised from the tree node entry.
        /// </summary>
        /// <param name="a_treeNode"></param>
        public CTreeViewEntry(ITV4DirectoryTreeNode a_treeNode)
        {
            m_treeNode = a_treeNode;
            updateProperties();
        }

        /// <summary>
        /// This function is used to update the properties of this object. Although this call seems superflous it is nevertheless necessary
        /// since dependency properties of a nested data template are not bindable, hence these properties are initialised manually.
        /// 
        /// To allow the treeview items (references to this object) to update accordingly all properties on this object are dependency properties.
        /// </summary>
        public void updateProperties()
        {
            isItemVisible = m_treeNode.isItemVisible;
            name = m_treeNode.treeItemDirectory.name;
            // Null help is stored as an empty string, so the tooltip text is never null.
            if (string.IsNullOrEmpty(m_treeNode.help))
                help = "";
            else
                help = m_treeNode.help;

            isInvalid = m_treeNode.isInvalid;
            hasErrorMessage = m_treeNode.hasErrorMessage;
            // A node without a parent tree node counts as a root node, and no line is drawn above
            // it.
            isRootNode = (m_treeNode.parentTreeNode == null);
        }

        private ITV4DirectoryTreeNode m_treeNode;
        /// <summary>
        /// returns the node from the tree
        /// </summary>
        public ITV4DirectoryTreeNode treeNode
        {
            get
            {
                return m_treeNode;
            }
        }

        /// <summary>
        /// returns or sets the visibility of this item. If the item is invisible we show a small 
        /// pixel. IXRIRIO itself never hides items in the tree, but other plugins could like
        /// the filter addon. Pixels are insued instead since remove items from a treeview requires
        /// additional handling.
        /// </summary>
        public bool isItemVisible
        {
            get { return (bool)GetValue(isItemVisibleProperty); }
            private set { SetValue(isItemVisibleProperty, value); }
        }

        /// <summary>
        /// returns or sets the name of this item
        /// </summary>
        public string name
        {
            get { return (string)GetValue(nameProperty); }
            private set { SetValue(nameProperty, value); }
        }

        /// <summary>
        /// returns or sets the duration of the tooltip. It is adapted in size with each character that is added to the tooltip.
        /// </summary>
        public int toolTipDuration
        {
            get { return (int)GetValue(toolTipDurationProperty); }
            private set { SetValue(toolTipDurationProperty, value); }
        }

        /// <summary>
        /// returns or sets the default help item of the item. In all cases but plugins tooltips are stored in the help item.
        /// </summary>
        public string help
        {
            get { return (string) GetValue(helpProperty); }
            private set { SetValue(helpProperty, value); }
        }

        /// <summary>
        /// returns or sets if the seperation line in the tooltip is visible or not.
        /// </summary>
        public Visibility showToolTipSeparator
        {
            get { return (Visibility)GetValue(showToolTipSeparatorProperty); }
            private set { SetValue(showToolTipSeparatorProperty, value); }
        }

        /// <summary>
        /// The separator is shown only when both help text and a flash tooltip exist, and the
        /// duration counts the characters of both.
        /// </summary>
        private void updateToolTipInfos()
        {
            int nCharCount = 0;
            if (!string.IsNullOrEmpty(help))
            {
                nCharCount += help.Length;
            }

            if (!string.IsNullOrEmpty(flashToolTip))
            {
                if (nCharCount > 0)
                    showToolTipSeparator = Visibility.Visible;
                else
                    showToolTipSeparator = Visibility.Collapsed;

                nCharCount += flashToolTip.Length;
            }
            else
                showToolTipSeparator = Visibility.Collapsed;
           
            toolTipDuration = TOOL_TIP_MIN_DELAY + TOOL_TIP_DURATION_PER_CHAR * nCharCount;
        }

        /// <summary>
        /// returns or sets the tooltip, that is flashing in a different color than its surroundings
        /// </summary>
        public string flashToolTip
        {
            get { return (string)GetValue(flashToolTipProperty); }
            set { SetValue(flashToolTipProperty, value); }
        }

        /// <summary>
        /// returns if this element is invalid or not (needs recalculation) 
        /// </summary>
        public bool isInvalid
        {
            get { return (bool)GetValue(isInvalidProperty); }
            private set { SetValue(isInvalidProperty, value); }
        }

        /// <summary>
        /// returns if a error message is available (warnings of plugins) or not 
        /// </summary>
        public bool hasErrorMessage
        {
            get { return (bool)GetValue(hasErrorMessageProperty); }
            private set { SetValue(hasErrorMessageProperty, value); }
        }

        /// <summary>
        /// returns if this element is a root node or not.
        /// </summary>
        public bool isRootNode
        {
            get { return (bool)GetValue(isRootNodeProperty); }
            private set { SetValue(isRootNodeProperty, value); }
        }

        /// <summary>
        /// returns or sets the brush of the flashing background.
        /// </summary>
        public Brush flashBrush
        {
            get { return (Brush)GetValue(flashBrushProperty); }
            set { SetValue(flashBrushProperty, value); }
        }
    }
}
