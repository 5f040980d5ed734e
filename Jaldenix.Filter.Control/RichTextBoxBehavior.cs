/*
 * Lets a RichTextBox carry two attached values, a command and a text string, and runs the command
 * with the RichTextBox as its parameter when the string is set to a new non-null value. A
 * data-transfer handler can fill the string from the box's document, so edits come in as text and
 * go out as a command call.
 */
using System.Windows;
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace Jaldenix.Filter.Control
{
    public class RichTextBoxBehavior : DependencyObject
    {
        /// <summary>
        /// Holds the command that AggregatedTextPropertyChanged runs; setting it does nothing on
        /// its own, because its change callback is empty.
        /// </summary>
        public static readonly DependencyProperty ContentCommandProperty =
      DependencyProperty.RegisterAttached("ContentCommand",
                           typeof(ICommand),
                           typeof(RichTextBoxBehavior),
                           new UIPropertyMetadata(new PropertyChangedCallback(ContentCommandChanging)));

        public static ICommand GetContentCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(ContentCommandProperty);
        }

        public static void SetContentCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(ContentCommandProperty, value);
        }

        private static void ContentCommandChanging(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty AggregatedTextProperty =
            DependencyProperty.RegisterAttached("AggregatedText",
             typeof(string),
             typeof(RichTextBoxBehavior),
             new UIPropertyMetadata(new PropertyChangedCallback(AggregatedTextPropertyChanged)));

        public static string GetAggregatedText(DependencyObject obj)
        {
            return (string)obj.GetValue(AggregatedTextProperty);
        }

        public static void SetAggregatedText(DependencyObject obj, string value)
        {
            obj.SetValue(AggregatedTextProperty, value);
        }

        /// <summary>
        /// Copies the whole document, from ContentStart to ContentEnd, into AggregatedText as plain
        /// text, which then triggers the command check below.
        /// </summary>
        private static void RichTextBoxBehavior_SourceUpdated(Object sender, DataTransferEventArgs e)
        {
            ((RichTextBox)sender).SetValue(AggregatedTextProperty, new TextRange(((RichTextBox)sender).Document.ContentStart, ((RichTextBox)sender).Document.ContentEnd).Text);
        }

        private static void AggregatedTextPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            // Setting the text on any other element type throws rather than being ignored.
            if (!(target is RichTextBox))
                throw new InvalidOperationException("This behavior must be applied to RichTextBox.");

            var rtb = target as RichTextBox;

            // Clearing the value to null runs nothing; a change such as "ab" to "abc" runs the
            // command once, if CanExecute allows it.
            if (e.NewValue != null && !e.NewValue.Equals(e.OldValue) && target != null)
            {
                ICommand command = RichTextBoxBehavior.GetContentCommand(rtb);
                if (command != null && command.CanExecute(rtb))
                {
                    command.Execute(rtb);
                }
            }
        }
    }
}
