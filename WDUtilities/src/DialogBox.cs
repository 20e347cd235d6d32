using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using LormeVia;

namespace WDUtilities
{
    /// <summary>
    /// DialogBox is a base class that derives from the standard WPF/.Net <seealso cref="System.Windows.Window" /> class.
    /// </summary>
    public class DialogBox : Window
    {
        /// <summary>
        /// This override code adds context help functionality to Win32 dialog boxes created by a Window.
        /// </summary>
        /// <param name="e">Event argument data.</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The window handle exists only from this point, so the icon, help button and hook are
            // set up here.
            base.OnSourceInitialized(e);
            WindowHelper.RemoveIcon(this);
            WindowHelper.AddContextHelp(this);

            HwndSource hWndSource = (HwndSource)PresentationSource.FromVisual(this);
            hWndSource.AddHook(new HwndSourceHook(this.HelpHook));
        }

        /// <summary>
        /// This is the code needed to hook into the windows message loop to do context help functionality
        /// </summary>
        /// <param name="hwnd">Handle of the associated window.</param>
        /// <param name="msg">Message being sent.</param>
        /// <param name="wParam">WPARAM associated with the message.</param>
        /// <param name="lParam">LPARAM associated with the message.</param>
        /// <param name="handled">Flag sent back indicating whether the message was handled here or not.</param>
        /// <returns>The system defined value associated with the operation.</returns>
        private IntPtr HelpHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_SYSCOMMAND = 0x0112;
            const int SC_CONTEXTHELP = 0xf180;
            const int WMSZ_MASK = 0xfff0;
            // The low four bits of wParam are used by the system, so they are masked off before
            // comparing.
            if((WM_SYSCOMMAND == msg) && ((SC_CONTEXTHELP == ((int)wParam & WMSZ_MASK))))
            {
                WindowHelper.ShowHelp();
                // Marking it handled keeps the default help-cursor mode from starting.
                handled = true;
            }

            return IntPtr.Zero;
        }
    }
}
