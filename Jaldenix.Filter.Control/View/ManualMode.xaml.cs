using System.Windows.Controls;
using System.Windows.Input;

namespace Jaldenix.Filter.Control.View
{
    /// <summary>
    /// Manual mode page: the up and down keys report their press and release to the view model.
    /// </summary>
    public partial class ManualMode : UserControl
    {
        public ManualMode()
        {
            InitializeComponent();
        }

        private void Key_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Run(((ManualModeViewModel)DataContext).ButtonMouseDownCommand, sender);
        }

        private void Key_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Run(((ManualModeViewModel)DataContext).ButtonMouseUpCommand, sender);
        }

        private static void Run(ICommand command, object button)
        {
            if (command.CanExecute(button))
            {
                command.Execute(button);
            }
        }
    }
}
