using System.Windows;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// Asks for the cable on the first start.
    /// </summary>
    public partial class SelectCableWindow : Window
    {
        public SelectCableWindow()
        {
            InitializeComponent();
        }
    }
}
