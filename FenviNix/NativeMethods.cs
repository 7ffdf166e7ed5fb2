/*
 * Win32 interop to read and write a window's extended style, with two style bits and the index
 * that selects that style.
 */
using System;

using System.Runtime.InteropServices;

namespace FenviNix
{
    internal static class NativeMethods
    {
      /* Styles of window */
      internal const Int32 WS_EX_TRANSPARENT = 0x20;
      internal const Int32 WS_EX_NOACTIVATE = 0x08000000;
      
      /* Common indices */
      internal const Int32 GWL_EXSTYLE = -20;

      /* Common functions */
      [DllImport("user32.dll", SetLastError=false)]
      internal static extern Int32 GetWindowLong(IntPtr hwnd, Int32 index);

      /// <summary>
      /// Returns the previous value; with SetLastError false, a failure cannot be read back through
      /// Marshal.GetLastWin32Error.
      /// </summary>
      [DllImport("user32.dll", SetLastError=false)]
      internal static extern Int32 SetWindowLong(IntPtr hwnd, Int32 index, Int32 newStyle);
    }
}
