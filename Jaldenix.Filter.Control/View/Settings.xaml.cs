using System.Windows.Controls;

namespace Jaldenix.Filter.Control.View
{
    /// <summary>
    /// The five stored presets; MainWindowViewModel.SourceChanged gives it its view model.
    /// </summary>
    public partial class Settings : UserControl
    {
        public Settings()
        {
            InitializeComponent();
        }
    }
}
