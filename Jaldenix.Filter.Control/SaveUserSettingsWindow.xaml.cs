using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using FirstFloor.ModernUI.Windows.Controls;

namespace Jaldenix.Filter.Control
{
	/// <summary>
	/// Window for saving XFLOWx00 settings.
	/// 
	/// PRE: none.
	/// POST: settings are saved and ready to load anytime.
    /// </summary>
    public partial class SaveUserSettingsWindow : FirstFloor.ModernUI.Windows.Controls.ModernWindow
    {
        /// <summary>
        /// Constructor. 
        /// 
        /// PRE: none.
        /// POST: none.
        /// </summary>
        public SaveUserSettingsWindow(ModernWindow owner)
        {
            // Owner is set before InitializeComponent, so it is already in place while the XAML
            // content is built.
            this.Owner = owner;

            InitializeComponent();
        }
    }
}
