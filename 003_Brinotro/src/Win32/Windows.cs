using System;
using System.Runtime.InteropServices;
namespace Brinotro.Win32
{
    public class Windows
    {
        /// Return Type: LRESULT-&gt;HX_INT_TYPE*
        ///Arg1: HWND-&gt;HWND__*
        ///Arg2: UINT->unsigned int
        ///Arg3: WPARAM-&gt;WPARAM->UINT_PTR->unsigned int
        ///Arg4: LPARAM-&gt;LPARAM->LONG_PTR->HX_INT_TYPE
        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        public static extern System.IntPtr SendMessage(System.Runtime.InteropServices.HandleRef hWnd, uint Msg, System.IntPtr wParam, System.IntPtr lParam) ;
        
        /// Return Type: HWND->HWND__*
        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        public static extern System.IntPtr GetDesktopWindow() ;
        
        /// Return Type: HDC->HDC__*
        ///Arg1: HWND-&gt;HWND__*
        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        public static extern System.IntPtr GetDC(System.IntPtr hWnd) ;
        
        /// Return Type: HX_INT_TYPE
        ///Arg1: HWND-&gt;HWND__*
        ///Arg2: HDC-&gt;HDC__*
        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        public static extern int ReleaseDC(System.IntPtr hWnd, System.IntPtr hDC) ;
        
        /// Return Type: DWORD->unsigned int
        [DllImport("Kernel32.dll")]
        public static extern int GetLastError() ;

        /// <summary>
        /// Packs two 16-bit values into one message parameter. For example, loWord 1 and hiWord 2
        /// give 0x00020001.
        /// </summary>
        public static System.IntPtr MakeWParam(int loWord, int hiWord)
        {
            // Masking to 16 bits stops a negative or oversized loWord from spilling into the high
            // word.
            return new System.IntPtr(((loWord & 65535)
                        | ((hiWord & 65535) << 16)));
        }
    }
}
