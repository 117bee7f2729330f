using System;

namespace Make.WindowAPI
{
    /// <summary>
    /// The callback of EnumThreadWindows; returning false stops the enumeration.
    /// </summary>
    public delegate bool EnumThreadDelegate(IntPtr hWnd, IntPtr lParam);
}
