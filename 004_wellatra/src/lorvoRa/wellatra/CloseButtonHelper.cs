/*
 * Greys out or re-enables the Close command of a WPF window by editing its native system menu
 * through user32. SetCloseEnabled gets the window's native handle and fetches the live system
 * menu. It then sets the SC_CLOSE item by command to enabled or grayed and redraws the menu bar,
 * throwing when the window, handle or menu is missing.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace lorvoRa.wellatra

{
    class CloseButtonHelper
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool DrawMenuBar(IntPtr hWnd);

        const int MF_BYCOMMAND = 0x00000000;
        const int MF_ENABLED = 0x00000000;
        const int MF_GRAYED = 0x00000001;
        const uint SC_CLOSE = 0xF060;

        public void SetCloseEnabled(in Window window, in bool enabled)
        {
            if (window == null) throw new Exception("No window!");
            IntPtr WindowHandle = new WindowInteropHelper(window).Handle;
            // The handle stays zero until the window has a native source, for example before it is
            // first shown, so this must be called after that point.
            if (WindowHandle == IntPtr.Zero) throw new Exception("No window handle!");

            // Passing false returns the window's current menu for changing, instead of resetting
            // it to the default.
            IntPtr hMenu = GetSystemMenu(WindowHandle, false);
            if (hMenu == IntPtr.Zero)
            {
                throw new Exception("No menu handle!");
            }
            // MF_BYCOMMAND and MF_ENABLED are both zero, so val is 0 to enable and 1 to gray.
            int val = MF_BYCOMMAND | (enabled ? MF_ENABLED : MF_GRAYED);
            EnableMenuItem(hMenu, SC_CLOSE, (uint)val);
            DrawMenuBar(WindowHandle);
        }
    }
}
