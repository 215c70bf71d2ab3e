using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace Windows
{
    /// <summary>
    /// http://dl.msdn.microsoft.com/en-us/library/bb688195.aspx#VistaGlassHelperLibraryWPF
    /// Helps the window with Vista DWM methods to extend window frame into the
    /// client area.
    /// </summary>
    public class VistaGlassHelper
    {
        /// <summary>
        /// Defines the margins of window's client area
        /// </summary>
        public struct Margins
        {
            public int cxLeftWidth;      // width of left border that retains its size
            public int cxRightWidth;     // width of right border that retains its size
            public int cyTopHeight;      // height of top border that retains its size
            public int cyBottomHeight;   // height of bottom border that retains its size
        };

        /// <summary>
        /// Provides Desktop Window Manager (DWM) compositing parameters to a window.
        /// </summary>
        public struct DWM_BLURBEHIND
        {
            /// <summary>
            /// Bitmask telling DWM which of the following fields to read.
            /// </summary>
            public int dwFlags;
            public bool fEnable;
            public IntPtr hRgnBlur;
            public bool fTransitionOnMaximized;
        }

        /// <summary>
        /// DwmApi.dll exists only on Vista and later, so calling either import on older Windows
        /// throws DllNotFoundException. Both return an HRESULT, where negative means failure.
        /// </summary>
        [DllImport("DwmApi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(
                    IntPtr hwnd,
                    ref Margins pMarInset);

        [DllImport("DwmApi.dll")]
        public static extern int DwmEnableBlurBehindWindow(
                    IntPtr hwnd,
                    ref DWM_BLURBEHIND pBlurBehind);

        /// <summary>
        /// Gets the Dpi Adjusted Margin
        /// </summary>
        /// <param name="windowHandle"></param>
        /// <param name="left">width of left border that retains its size</param>
        /// <param name="right">width of right border that retains its size</param>
        /// <param name="top">height of top border that retains its size</param>
        /// <param name="bottom">height of bottom border that retains its size</param>
        /// <returns>Returns Vista DWM method margins</returns>
        public static VistaGlassHelper.Margins GetDpiAdjustedMargins(IntPtr windowHandle
            , int left, int right, int top, int bottom)
        {
            // Create a graphics object to query for the Dpi
            System.Drawing.Graphics graphicsObj = System.Drawing.Graphics.FromHwnd(windowHandle);

            // All four margins are scaled by dpiX, relative to 96 dpi; at 144 dpi a margin of 10
            // becomes 15.
            float dpiX = graphicsObj.DpiX;
            float dpiY = graphicsObj.DpiY;
            graphicsObj.Dispose();

            // Convert the WPF Size into Virtual size
            return new Margins() { cxLeftWidth = Convert.ToInt32(left * (dpiX / 96)),
                cxRightWidth = Convert.ToInt32(right * (dpiX / 96)),
                cyTopHeight = Convert.ToInt32(top * (dpiX / 96)),
                cyBottomHeight = Convert.ToInt32(bottom * (dpiX / 96))
            };
        }

        /// <summary>
        /// Extends the Window Glass
        /// </summary>
        public static void ExtendGlass(Window win ,int left, int right, int top, int bottom)
        {
            // The window must already have a handle (for example after SourceInitialized); before
            // that Handle is zero and FromHwnd returns null.
            WindowInteropHelper helper = new WindowInteropHelper(win);  
            IntPtr mainWindowPtr = helper.Handle;  
            HwndSource mainWindowSrc = HwndSource.FromHwnd(mainWindowPtr);  
            // A transparent WPF background lets the blur composed by DWM show through the client
            // area.
            mainWindowSrc.CompositionTarget.BackgroundColor = Colors.Transparent;

            DWM_BLURBEHIND bb = new DWM_BLURBEHIND();

            bb.dwFlags = 0x00000001;
            bb.fEnable = true;
            bb.fTransitionOnMaximized = false;
            bb.hRgnBlur = IntPtr.Zero;

            int hr = DwmEnableBlurBehindWindow(mainWindowSrc.Handle, ref bb);
            // The frame then reaches into the client area by the given margins, scaled to the dpi.
            Margins margins = GetDpiAdjustedMargins(mainWindowPtr, left, right, top, bottom);
            if (hr >= 0)
                hr = DwmExtendFrameIntoClientArea(mainWindowSrc.Handle, ref margins);
            // A failed HRESULT is surfaced as NotSupportedException so the caller can fall back to
            // a non-glass look.
            if (hr < 0)
            {
                throw new NotSupportedException("Operation failed.");
            }
        }
    }
}
