/*
 * Attaches a command to a UserControl that runs, with the control as its parameter, when the
 * control loses focus. Attaching the command also makes the control take keyboard focus when the
 * mouse enters it, so moving the pointer in and then clicking or tabbing elsewhere fires the
 * command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Jaldenix.Filter.Control
{
    public class UserControlBehavior : DependencyObject
    {
        public static readonly DependencyProperty LostFocusCommandProperty =
DependencyProperty.RegisterAttached("LostFocusCommand",
                     typeof(ICommand),
                     typeof(UserControlBehavior),
                     new UIPropertyMetadata(new PropertyChangedCallback(LostFocusChanged)));

        public static ICommand GetLostFocusCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(LostFocusCommandProperty);
        }

        public static void SetLostFocusCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(LostFocusCommandProperty, value);
        }

        /// <summary>
        /// Targets that are not UserControls are ignored without error.
        /// </summary>
        private static void LostFocusChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var uc = target as UserControl;
            if (uc != null)
            {
                // Handlers are added only when a command first appears, so replacing one command
                // with another keeps a single subscription; the handlers look up the current
                // command when they fire.
                if (e.NewValue != null && e.OldValue == null)
                {
                    uc.LostFocus += userControl_LostFocus;
                    uc.GotFocus += userControl_GotFocus;
                    uc.MouseEnter += userControl_MouseEnter;
                    uc.MouseEnter += userControl_MouseLeave;
                }
                else if (e.NewValue == null)
                {
                    uc.LostFocus -= userControl_LostFocus;
                    uc.GotFocus -= userControl_GotFocus;
                    uc.MouseEnter -= userControl_MouseEnter;
                }
            }
        }

        private static void userControl_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private static void userControl_MouseEnter(object sender, MouseEventArgs e)
        {
            var uc = sender as UserControl;
            // Both calls move keyboard and logical focus to the control, which is what later lets
            // LostFocus fire.
            Keyboard.Focus(uc);
            uc.Focus();
        }

        private static void userControl_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private static void userControl_LostFocus(object sender, RoutedEventArgs e)
        {
            var userControl = sender as UserControl;
            // The command is read when focus leaves, not captured when the handlers are added.
            var command = GetLostFocusCommand(userControl);
            if (command != null && command.CanExecute(userControl))
            {
                command.Execute(userControl);
            }
        }
    }
}
