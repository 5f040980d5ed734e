using System.Windows.Threading;
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Jaldenix.Filter.Control
{
	/// <summary>
	/// Window for choosing a friendly name.
	/// </summary>
	public partial class ChooseFriendlyNameWindow : FirstFloor.ModernUI.Windows.Controls.ModernWindow
	{
		#region Constructor

		/// <summary>
		/// Constructor. 
		/// </summary>
        /// 
        /// <param name="owner">ContentControl who is the parent of the window</param>
        /// 
		public ChooseFriendlyNameWindow(ContentControl owner)
		{
            // The owner is cast with "as", so an owner that is not a Window gives a null Owner and
            // the window opens without one.
            InitializeComponent();

            // Set owner
            this.Owner = owner as Window;
		}

		#endregion
	}
}
