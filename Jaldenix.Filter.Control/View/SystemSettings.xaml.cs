using System.Windows.Controls;

namespace Jaldenix.Filter.Control.View
{
    /// <summary>
    /// Language, unit system and cable; MainWindowViewModel.SourceChanged gives it its view model.
    /// </summary>
    public partial class SystemSettings : UserControl
    {
        public SystemSettings()
        {
            InitializeComponent();
        }
    }
}
