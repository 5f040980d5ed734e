/*
 * Code-behind for the main ModernWindow that passes its events to the MainWindowViewModel in
 * DataContext. Closing runs ClosingCommand, each loaded page goes to SourceChangingCommand, Loaded
 * is raised again as WindowLoaded, and filter un-initialization clears IsTabActivated.
 */
using System;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;

namespace Jaldenix.Filter.Control
{
    public partial class MainWindow : ModernWindow
    {
        public MainWindow()
        {
            InitializeComponent();

            App.OnFilterUnInitialized += new EventHandler(App_OnFilterUnInitialized);
            Loaded += new System.Windows.RoutedEventHandler(MainWindow_Loaded);
            // DataContext must already be a MainWindowViewModel when the window closes, or the
            // cast gives null and this throws.
            Closing += (s, e) => (DataContext as MainWindowViewModel).ClosingCommand.Execute(null);
        }

        /// <summary>
        /// Each page the window loads gets its view model from SourceChangingCommand.
        /// </summary>
        protected override void OnContentLoaded(object content)
        {
            (DataContext as MainWindowViewModel).SourceChangingCommand.Execute(content);
        }

        public event EventHandler WindowLoaded;
        void MainWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // WindowLoaded passes null event args, so handlers must not read them.
            if (WindowLoaded !=null)
                WindowLoaded(sender,null);
        }

        void App_OnFilterUnInitialized(object sender, EventArgs e)
        {
            // The filter event may come from any thread, so the flag is set through the
            // dispatcher.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                (DataContext as MainWindowViewModel).IsTabActivated = false;
            }));
        }

    }
}
