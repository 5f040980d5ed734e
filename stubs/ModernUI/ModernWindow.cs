// Stand-in for the FirstFloor ModernUI library: a window with a menu of links beside the content
// that its ContentSource names.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// Shows the links of its groups and, beside them, the content that ContentSource names (the
    /// first link when none is set). The window's own Content stands below both.
    /// </summary>
    public class ModernWindow : Window
    {
        public static readonly DependencyProperty MenuLinkGroupsProperty =
            DependencyProperty.Register("MenuLinkGroups", typeof(LinkGroupCollection), typeof(ModernWindow),
                new PropertyMetadata(null, (d, e) => ((ModernWindow)d).LoadContent()));

        public static readonly DependencyProperty ContentSourceProperty =
            DependencyProperty.Register("ContentSource", typeof(Uri), typeof(ModernWindow),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((ModernWindow)d).LoadContent()));

        private ContentControl _frame;

        static ModernWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernWindow), new FrameworkPropertyMetadata(typeof(ModernWindow)));
        }

        public ModernWindow()
        {
            // A link's button carries the link as its data context.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                Link link = ((FrameworkElement)e.OriginalSource).DataContext as Link;
                if (link != null && !(link is LinkGroup))
                {
                    ContentSource = link.Source;
                }
            }));
        }

        public LinkGroupCollection MenuLinkGroups
        {
            get { return (LinkGroupCollection)GetValue(MenuLinkGroupsProperty); }
            set { SetValue(MenuLinkGroupsProperty, value); }
        }

        public Uri ContentSource
        {
            get { return (Uri)GetValue(ContentSourceProperty); }
            set { SetValue(ContentSourceProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _frame = GetTemplateChild("PART_Frame") as ContentControl;
            LoadContent();
        }

        /// <summary>
        /// Tells the window which content it loaded.
        /// </summary>
        protected virtual void OnContentLoaded(object content)
        {
        }

        private void LoadContent()
        {
            Uri source = ContentSource;
            if (source == null && MenuLinkGroups != null && MenuLinkGroups.Count > 0 && MenuLinkGroups[0].Links.Count > 0)
            {
                source = MenuLinkGroups[0].Links[0].Source;
            }
            if (_frame == null || source == null)
            {
                return;
            }
            object content = Application.LoadComponent(new Uri(source.OriginalString.TrimStart('/'), UriKind.Relative));
            _frame.Content = content;
            OnContentLoaded(content);
        }
    }

    public static class ModernDialog
    {
        public static MessageBoxResult ShowMessage(string text, string title, MessageBoxButton button)
        {
            return MessageBox.Show(text, title, button);
        }
    }
}
