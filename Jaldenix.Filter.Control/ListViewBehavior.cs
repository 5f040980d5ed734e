/*
 * Attached properties that let XAML bind ICommand objects to ListView events and keep a ListView
 * scrolled to newly added items. Each command property's change callback subscribes a static
 * handler when the value goes from null to a command, and unsubscribes it when the value is set
 * back to null. The handler reads the current command from the ListView when the event fires, so
 * swapping one command for another needs no resubscription. Double-click and Loaded commands
 * receive the ListView as their parameter, while KeyDown, MouseEnter and MouseLeave commands
 * receive the event arguments. ScrollOnNewItem keeps a static map from each loaded ListView to a
 * Capture that watches its ItemsSource.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Jaldenix.Filter.Control
{
    public class ListViewBehavior : DependencyObject
    {
        #region DoubleClickCommand property

        /// <summary>
        /// The property is registered as attached, so it can be set on any element, but the change
        /// callback acts only when the target is a ListView; on other elements the value is stored
        /// and ignored.
        /// </summary>
        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.RegisterAttached("DoubleClickCommand", typeof(ICommand),
            typeof(ListViewBehavior),
            new UIPropertyMetadata(DoubleClickChanged));

        public static ICommand GetDoubleClickCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(DoubleClickCommandProperty);
        }

        public static void SetDoubleClickCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(DoubleClickCommandProperty, value);
        }

        private static void DoubleClickChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            ListView view = target as ListView;
            if (view != null)
            {
                // An old value of null and a new non-null value mean a first assignment, so the
                // handler is added once. Replacing one command with another skips both branches
                // and keeps the single subscription.
                if (e.NewValue != null && e.OldValue == null)
                {
                    view.MouseDoubleClick += listView_MouseDoubleClick;
                }
                else if (e.NewValue == null)
                {
                    // Setting the property to null detaches the handler; removing a handler that
                    // was never added has no effect.
                    view.MouseDoubleClick -= listView_MouseDoubleClick;
                }
            }
        }

        private static void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListView listView = sender as ListView;
            ICommand command = GetDoubleClickCommand(listView);
            // CanExecute is asked with the same argument that Execute receives.
            if (listView != null && command.CanExecute(listView))
            {
                // The whole ListView is passed, so the command reads SelectedItem or any other
                // state from it directly.
                command.Execute(listView);
            }
        }
        #endregion // DoubleClickCommand property

        #region LoadedCommand property

        public static readonly DependencyProperty LoadedCommandProperty =
            DependencyProperty.RegisterAttached("LoadedCommand", typeof(ICommand),
            typeof(ListViewBehavior),
            new UIPropertyMetadata(LoadedCommandChanged));

        public static ICommand GetLoadedCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(LoadedCommandProperty);
        }

        public static void SetLoadedCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(LoadedCommandProperty, value);
        }

        /// <summary>
        /// This uses the same subscribe-once pattern as the double-click property, tied here to the
        /// Loaded event.
        /// </summary>
        private static void LoadedCommandChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            ListView view = target as ListView;
            if (view != null)
            {
                if (e.NewValue != null && e.OldValue == null)
                {
                    view.Loaded += listViewItem_Loaded;
                }
                else if (e.NewValue == null)
                {
                    view.Loaded -= listViewItem_Loaded;
                }
            }
        }

        /// <summary>
        /// Loaded fires each time the ListView enters the visual tree, and this handler stays
        /// attached, so the command can run more than once.
        /// </summary>
        private static void listViewItem_Loaded(object sender, EventArgs e)
        {
            ListView listView = sender as ListView;
            ICommand command = GetLoadedCommand(listView);
            if (listView != null && command.CanExecute(listView))
            {
                command.Execute(listView);
            }
        }
        #endregion // LoadedCommand property

        #region KeyDownCommand property

        public static readonly DependencyProperty KeyDownCommandProperty =
            DependencyProperty.RegisterAttached("KeyDownCommand", typeof(ICommand),
            typeof(ListViewBehavior),
            new UIPropertyMetadata(KeyDownChanged));

        public static ICommand GetKeyDownCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(KeyDownCommandProperty);
        }

        public static void SetKeyDownCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(KeyDownCommandProperty, value);
        }

        private static void KeyDownChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            ListView view = target as ListView;
            if (view != null)
            {
                if (e.NewValue != null && e.OldValue == null)
                {
                    view.KeyDown += listView_KeyDown;
                }
                else if (e.NewValue == null)
                {
                    view.KeyDown -= listView_KeyDown;
                }
            }
        }

        /// <summary>
        /// Unlike the ListView-based commands, this one receives the KeyEventArgs, so it can read
        /// the pressed key and set Handled to stop further routing.
        /// </summary>
        private static void listView_KeyDown(object sender, KeyEventArgs e)
        {
            ListView listView = sender as ListView;
            ICommand command = GetKeyDownCommand(listView);
            if (listView != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        #endregion // KeyDownCommand property

        #region MouseEnterCommand property

        public static readonly DependencyProperty MouseEnterCommandProperty =
            DependencyProperty.RegisterAttached("MouseEnterCommand", typeof(ICommand),
            typeof(ListViewBehavior),
            new UIPropertyMetadata(MouseEnterChanged));

        public static ICommand GetMouseEnterCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(MouseEnterCommandProperty);
        }

        public static void SetMouseEnterCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(MouseEnterCommandProperty, value);
        }

        private static void MouseEnterChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            ListView view = target as ListView;
            if (view != null)
            {
                if (e.NewValue != null && e.OldValue == null)
                {
                    view.MouseEnter += listView_MouseEnter;
                }
                else if (e.NewValue == null)
                {
                    view.MouseEnter -= listView_MouseEnter;
                }
            }
        }

        /// <summary>
        /// The MouseEnter and MouseLeave commands also receive the MouseEventArgs rather than the
        /// ListView, which lets them read the pointer position.
        /// </summary>
        private static void listView_MouseEnter(object sender, MouseEventArgs e)
        {
            ListView listView = sender as ListView;
            ICommand command = GetMouseEnterCommand(listView);
            if (listView != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        #endregion // MouseEnterCommand property

        #region MouseLeaveCommand property

        public static readonly DependencyProperty MouseLeaveCommandProperty =
            DependencyProperty.RegisterAttached("MouseLeaveCommand", typeof(ICommand),
            typeof(ListViewBehavior),
            new UIPropertyMetadata(MouseLeaveChanged));

        public static ICommand GetMouseLeaveCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(MouseLeaveCommandProperty);
        }

        public static void SetMouseLeaveCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(MouseLeaveCommandProperty, value);
        }

        private static void MouseLeaveChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            ListView view = target as ListView;
            if (view != null)
            {
                if (e.NewValue != null && e.OldValue == null)
                {
                    view.MouseLeave += listView_MouseLeave;
                }
                else if (e.NewValue == null)
                {
                    view.MouseLeave -= listView_MouseLeave;
                }
            }
        }

        /// <summary>
        /// This mirrors the MouseEnter handler for the MouseLeave event.
        /// </summary>
        private static void listView_MouseLeave(object sender, MouseEventArgs e)
        {
            ListView listView = sender as ListView;
            ICommand command = GetMouseLeaveCommand(listView);
            if (listView != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }
        #endregion // MouseLeaveCommand property

        #region ScrollOnNewItem Property

        /// <summary>
        /// The map is shared by every ListView that uses ScrollOnNewItem. An entry exists from the
        /// ListView's first Loaded until it unloads or the property is set to false, and it holds
        /// the Capture that owns the collection subscription.
        /// </summary>
        private static Dictionary<ListView, Capture> Associations = new Dictionary<ListView, Capture>();

        /// <summary>
        /// The default is false, so the callback below runs only when a ListView sets the property,
        /// and it acts only on an actual change.
        /// </summary>
        public static readonly DependencyProperty ScrollOnNewItemProperty =
            DependencyProperty.RegisterAttached(
            "ScrollOnNewItem",
            typeof(bool),
            typeof(ListViewBehavior),
            new UIPropertyMetadata(false, OnScrollOnNewItemChanged));

        public static void OnScrollOnNewItemChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ListView listView = d as ListView;

            if (listView == null)
            {
                return;
            }

            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;

            if (newValue == oldValue)
            {
                return;
            }

            // Enabling only hooks Loaded and Unloaded; the collection is not watched until the
            // ListView loads.
            if (newValue)
            {
                listView.Loaded += new RoutedEventHandler(ListView_Loaded);
                listView.Unloaded += new RoutedEventHandler(ListView_Unloaded);
            }
            else
            {
                // Disabling detaches both handlers. If the ListView was already loaded, it also
                // disposes the Capture, so the collection's event no longer references that
                // Capture.
                listView.Loaded -= new RoutedEventHandler(ListView_Loaded);
                listView.Unloaded -= new RoutedEventHandler(ListView_Unloaded);
                if (Associations.ContainsKey(listView))
                {
                    Associations[listView].Dispose();
                    Associations.Remove(listView);
                }
            }
        }

        public static bool GetScrollOnNewItem(DependencyObject obj)
        {
            return (bool)obj.GetValue(ScrollOnNewItemProperty);
        }

        public static void SetScrollOnNewItem(DependencyObject obj, bool value)
        {
            obj.SetValue(ScrollOnNewItemProperty, value);
        }

        /// <summary>
        /// This runs when the ListView leaves the visual tree. The Capture is disposed and removed,
        /// and this handler detaches itself. Because the Loaded handler was already removed on
        /// load, a ListView that loads again is no longer watched.
        /// </summary>
        private static void ListView_Unloaded(object sender, RoutedEventArgs e)
        {
            ListView listView = (ListView)sender;
            Associations[listView].Dispose();
            Associations.Remove(listView);
            listView.Unloaded -= ListView_Unloaded;
        }

        /// <summary>
        /// This runs on the first load of a ListView that has the property turned on.
        /// </summary>
        private static void ListView_Loaded(object sender, RoutedEventArgs e)
        {
            ListView listView = (ListView)sender;
            // Items is the ListView's own item collection; it is only checked for null here, and
            // the Capture subscribes to ItemsSource instead.
            INotifyCollectionChanged incc = listView.Items;
            if (incc == null)
            {
                return;
            }

            // The Loaded handler removes itself, so one Capture is made per ListView even if
            // Loaded fires again. The indexer assignment replaces any existing entry instead of
            // throwing.
            listView.Loaded -= ListView_Loaded;
            Associations[listView] = new Capture(listView);
        }

        /// <summary>
        /// Owns one CollectionChanged subscription on a ListView's ItemsSource; Dispose is the only
        /// place that subscription is removed.
        /// </summary>
        private class Capture : IDisposable
        {
            public ListView listView { get; set; }

            public INotifyCollectionChanged incc { get; set; }

            public Capture(ListView listview)
            {
                this.listView = listview;
                // ItemsSource is read once here, so a source without change notifications, or one
                // assigned after load, is not watched.
                incc = listView.ItemsSource as INotifyCollectionChanged;
                if (incc != null)
                {
                    incc.CollectionChanged += incc_CollectionChanged;
                }
            }

            private void incc_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Only additions are handled; removals, moves, replacements and resets leave
                // scroll position and selection unchanged.
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    // Only the first added item is used; for example, adding three items in one
                    // change scrolls to and selects the first of them.
                    listView.ScrollIntoView(e.NewItems[0]);
                    listView.SelectedItem = e.NewItems[0];
                }
            }

            /// <summary>
            /// Detaching the handler ends the collection's reference to this Capture and its
            /// ListView.
            /// </summary>
            public void Dispose()
            {
                if (incc != null)
                {
                    incc.CollectionChanged -= incc_CollectionChanged;
                }
            }
        }

        #endregion // ScrollOnNewItem Property
    }
}
