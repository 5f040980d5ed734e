/*
 * A ListBox whose item containers are ListBoxExItem. Each item ignores mouse entry and releases
 * the parent's mouse capture after a left-button press, so a press-and-drag on an item leaves the
 * selection where the button went down. ListBoxScrollViewer walks the control template to reach
 * the inner ScrollViewer.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace Jaldenix.Filter.Control
{
    public class CustomListBox : ListBox
    {
        #region Properties

        public ScrollViewer ListBoxScrollViewer
        {
            get
            {
                // Assumes the template's root visual is a Border whose first child is the
                // ScrollViewer; another template makes these casts throw.
                Border SelectorBorder = (Border)VisualTreeHelper.GetChild(this, 0);
                return (ScrollViewer)VisualTreeHelper.GetChild(SelectorBorder, 0);
            }
        }
       
        #endregion

        #region Overridden Methods

        /// <summary>
        /// Together with IsItemItsOwnContainerOverride, every item is shown in a ListBoxExItem, and
        /// an item that already is one is used as its own container.
        /// </summary>
        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new ListBoxExItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is ListBoxExItem);
        }

        #endregion

    }

    /// <summary>
    /// Maintains the SelectedItem in which MouseLeftButton Pressed, avoiding automatic ScrollingBar MouseDrag issue.
    /// </summary>
    public class ListBoxExItem : ListBoxItem
    {
        #region Properties

        private Selector ParentSelector
        {
            get { return ItemsControl.ItemsControlFromItemContainer(this) as Selector; }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// The base handler is not called, so entering an item with the pointer triggers no
        /// ListBoxItem behaviour.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Needs the item to sit inside a Selector, or ParentSelector is null and this throws.
            ParentSelector.ReleaseMouseCapture();
        }
        #endregion

    }
}
