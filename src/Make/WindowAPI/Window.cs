/*
 * Gives managed access to a few user32 window functions: thread window enumeration, window bounds,
 * visibility, class name and title text. The private text functions are wrapped by public methods
 * that size a StringBuilder buffer, call the native function and cut the result to the character
 * count it returns. RECT mirrors the native rectangle layout so that GetWindowRect can fill it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Make.WindowAPI
{

    public static class Window
    {
        [DllImport("user32.dll")]
        public static extern bool EnumThreadWindows(uint dwThreadId, EnumThreadDelegate lpfn, 
            IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowRect(IntPtr hwnd, out RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);


        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern Int32 GetWindowTextLength(IntPtr hWnd);
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        #region ClassNAme
        public static String GetClassName(IntPtr hWnd)
        {
            // Pre-allocate 256 characters, since this is the maximum class name length.
            StringBuilder ClassName = new StringBuilder(256);
            //Get the window class name
            Int32 nRet = GetClassName(hWnd, ClassName, ClassName.Capacity);
            // The native call returns the number of characters copied, or 0 on failure, which
            // yields an empty string here.
            return ClassName.ToString(0,nRet);
        }

        #endregion

        #region GetWindowText

        public static string GetWindowText(IntPtr hWnd)
        {
            // Adds room beyond the reported length for the terminating null, since nMaxCount
            // includes it.
            int length = GetWindowTextLength(hWnd) + 2;
            StringBuilder _GetTextBuilder = new StringBuilder(length);
            int realLen = GetWindowText(hWnd, _GetTextBuilder, length);
            return _GetTextBuilder.ToString(0,realLen);
        }

        #endregion

    }

#region Struct
    /// <summary>
    /// Fields are declared in Left, Top, Right, Bottom order to match the Win32 RECT layout that
    /// GetWindowRect writes.
    /// </summary>
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public override string ToString()
        {
            return "(" + Left + ", " + Top + ", " + Right + ", " + Bottom + ")";
        }
    }
#endregion

}
