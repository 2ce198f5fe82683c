/*
 * Declares a Rect struct laid out like the native RECT and a GDI class of static P/Invoke entry
 * points into Gdi32, User32 and Kernel32. Rect values are passed by ref to calls such as DrawText,
 * FillRect, FrameRect and DrawEdge, which read the edges in the struct's field order;
 * handle-returning calls like GetDC, CreatePen and CreateSolidBrush hand back native objects that
 * callers pair with ReleaseDC or DeleteObject.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Brinotro.Win32
{
	//-------------------------------------------------------------
	#region RECT
	[ StructLayout( LayoutKind.Sequential ) ] 
		public struct Rect 
	{ 
		/// <summary>
		/// Field order must stay Left, Top, Right, Bottom, since sequential layout maps these four
		/// ints straight onto the native rectangle.
		/// </summary>
		public int Left; 
		public int Top; 
		public int Right; 
		public int Bottom; 

		//----------------------------------------
		public Rect( Rectangle rect ) : this( rect.Left, rect.Top, rect.Right, rect.Bottom ) {}
		/// <summary>
		/// Right and Bottom are computed edges: location (10, 20) with size (30, 40) gives Right 40
		/// and Bottom 60, so Width and Height read back 30 and 40.
		/// </summary>
		public Rect( Point location, Size size ) : this( location.X, location.Y, location.X + size.Width, location.Y + size.Height ) {}
		public Rect( int left, int top, int right, int bottom )
		{ 
			Left = left; Top = top; Right = right; Bottom = bottom; 
		}
		public void Offset( Point pt )
		{
			Offset( pt.X, pt.Y );
		}
		/// <summary>
		/// Moves all four edges by the same amount, so Width and Height are unchanged.
		/// </summary>
		public void Offset( int x, int y )
		{
			Left += x;
			Top += y;
			Right += x;
			Bottom += y;
		}
		public int Height
		{
			get
			{
				return Bottom - Top;
			}
			// Keeps Top fixed and moves Bottom; a negative value puts Bottom above Top.
			set
			{
				Bottom = Top + value;
			}
		}
		public int Width
		{
			get
			{
				return Right - Left;
			}
			set
			{
				Right = Left + value;
			}
		}
	}
	#endregion	
										
	//-------------------------------------------------------------
	public class GDI
	{
		#region SET/GET MAP MODE
		/// <summary>
		/// Governs the SetMapMode function and the GetMapMode function
		/// </summary>
		[DllImport( "Gdi32.dll" )] public static extern MapMode GetMapMode( IntPtr hDC );
		[DllImport( "Gdi32.dll" )] public static extern MapMode SetMapMode( IntPtr hDC, MapMode fnMapMode );
		#endregion
		
		#region GDI
		/// <summary>
		/// SelectObject returns the object previously selected into the device context, which
		/// callers keep so they can select it back before deleting their own object.
		/// </summary>
		[DllImport("Gdi32.dll")] public static extern IntPtr SelectObject( IntPtr hDC, IntPtr hObject );
		[DllImport("Gdi32.dll")] public static extern bool DeleteObject( IntPtr hObject );
		/// <summary>
		/// Color arguments named crColor are Win32 COLORREF values, with red in the low byte, then
		/// green, then blue.
		/// </summary>
		[DllImport("Gdi32.dll")] public static extern IntPtr CreateSolidBrush( int crColor );
		[DllImport("User32.dll")] public static extern bool DrawEdge( IntPtr hDC, [In] ref Rect lprc, EdgeBorders edge, BorderFlags grfFlags );
		[DllImport("Gdi32.dll")] public static extern bool GetTextExtentExPoint( IntPtr hDC, String lpszStr, int cchString, int nMaxExtent, ref int lpnFit, ref int alpDx, ref Size lpSize );
		[DllImport("User32.dll")] public static extern int DrawText( IntPtr hDC, String lpchText, int cchText, ref Rect lprc, DrawTextFormat uFormat );
		[DllImport("Gdi32.dll")] public static extern bool GetTextMetrics( IntPtr hDC, ref Win32.TextMetric lpTextMetric );
		[DllImport("User32.dll")] public static extern int FillRect(IntPtr hDC, [In] ref Rect lprc, IntPtr hbr);
		[DllImport("User32.dll")] public static extern int FrameRect(IntPtr hDC, [In] ref Rect lprc, IntPtr hbr);
		[DllImport("Gdi32.dll")] public static extern bool Ellipse( IntPtr hDC, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect );
		[DllImport("Gdi32.dll")] public static extern int SetTextColor(IntPtr hDC, int crColor);
		[DllImport("Gdi32.dll")] public static extern int SetBkColor(IntPtr hDC, int crColor);
		[DllImport("Gdi32.dll")] public static extern BackgroundMode SetBkMode( IntPtr hDC, BackgroundMode iBkMode );
		[DllImport("Gdi32.dll")] public static extern int GetDeviceCaps(IntPtr hDC, DeviceCapabilities nIndex);
		[DllImport("Gdi32.dll")] public static extern bool LineTo(IntPtr hDC, int nXEnd, int nYEnd);
		[DllImport("Gdi32.dll")] public static extern bool MoveToEx(IntPtr hDC, int X, int Y, ref Point point);
		[DllImport("Gdi32.dll")] public static extern IntPtr CreatePen(PenStyle fnPenstyle, int nWidth, int crColor);
		[DllImport("Gdi32.dll")] public static extern IntPtr ExtCreatePen( PenStyle fnPenstyle, uint dwWidth, [In] ref LogBrush lplb, uint dwStyleCount, uint[] lpStyle);
		[DllImport("Gdi32.dll")] public static extern bool SetWindowExtEx( IntPtr hDC, int nXExtent, int nYExtent, ref Size lpSize );
		[DllImport("Gdi32.dll")] public static extern bool SetViewportExtEx( IntPtr hDC, int nXExtent, int nYExtent, ref Size lpSize );
		[DllImport("User32.dll")] public static extern IntPtr GetDC( IntPtr hWnd );
		[DllImport("User32.dll")] public static extern IntPtr ReleaseDC( IntPtr hWnd, IntPtr hDC);
		/// <summary>
		/// Only one Point is passed by ref, so callers pass 1 for nCount in DPtoLP and LPtoDP.
		/// </summary>
		[DllImport("Gdi32.dll")] public static extern bool DPtoLP( IntPtr hDC, ref Point lpPoints, int nCount );
		[DllImport("Gdi32.dll")] public static extern bool LPtoDP( IntPtr hDC, ref Point lpPoints, int nCount );
		#endregion 
		
		#region MISC
		[DllImport("Kernel32.dll")] public static extern int GetLastError();   
		#endregion	
	}
}
