using System.Windows;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// Shown from the start of the program until the main window is up.
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
        }
    }
}
