using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GalbeNex
{
    /// <summary>
    /// The native window of an Outlook explorer, as an owner for the add-in's dialogs; the handle
    /// comes from the window object's IOleWindow, and is zero when it has none.
    /// </summary>
    internal class OutlookWindow32 : IWin32Window
    {
        [ComImport, Guid("00000114-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOleWindow
        {
            void GetWindow(out IntPtr phwnd);

            void ContextSensitiveHelp([MarshalAs(UnmanagedType.Bool)] bool fEnterMode);
        }

        private readonly object _window;

        public OutlookWindow32(object window)
        {
            _window = window;
        }

        public IntPtr Handle
        {
            get
            {
                IntPtr hwnd = IntPtr.Zero;
                IOleWindow oleWindow = _window as IOleWindow;
                if (oleWindow != null)
                {
                    oleWindow.GetWindow(out hwnd);
                }
                return hwnd;
            }
        }
    }
}
