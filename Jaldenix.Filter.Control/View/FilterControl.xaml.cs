using System.Windows.Controls;

namespace Jaldenix.Filter.Control.View
{
    /// <summary>
    /// The filter-control page; MainWindowViewModel.SourceChanged gives it the shared
    /// FilterControlViewModel.
    /// </summary>
    public partial class FilterControl : UserControl
    {
        public FilterControl()
        {
            InitializeComponent();
        }
    }
}
