/*
 * Converts inches and points into the logical units of a device context. The DPI from
 * GetDeviceCaps is multiplied by the inches and rounded up, and DPtoLP then maps the result
 * through the DC's mapping mode. The Graphics overloads borrow an HDC and release it in finally,
 * and the point overloads divide by 72 first. Example: 96 dpi and 0.25 inch give 24, while 0.26
 * inch gives 24.96, which rounds up to 25.
 */
using System;
using Brinotro.Win32;
using System.Drawing;

namespace Brinotro.Windows.Forms
{
    public class UnitConverter
    {
        public static int InchesToPixelsX(Graphics g, float inches)
        {
            IntPtr hDC = g.GetHdc();
            try
            {
                return InchesToPixelsX(hDC, inches);
            }
            finally
            {
                // Released even if the conversion throws, so the Graphics object can be used
                // again.
                g.ReleaseHdc(hDC);
            }
        }

        public static int InchesToPixelsY(Graphics g, float inches)
        {
            IntPtr hDC = g.GetHdc();
            try
            {
                return InchesToPixelsY(hDC, inches);
            }
            finally
            {
                g.ReleaseHdc(hDC);
            }
        }

        public static int InchesToPixelsX(IntPtr hDC, float inches)
        {
            // Only X carries the value, and DPtoLP maps the point as a coordinate in the DC's
            // mapping mode.
            Point p = new Point(InchesToPixelsX(GDI.GetDeviceCaps(hDC, DeviceCapabilities.LogicalPixelsX), inches), 0);
            GDI.DPtoLP(hDC, ref p, 1);
            return p.X;
        }

        public static int InchesToPixelsX(int dpiX, float inches)
        {
            // Ceiling rounds any fraction up: 0.1 inch at 96 dpi is 9.6, which becomes 10.
            return (int)Math.Ceiling(dpiX * inches);
        }

        public static int InchesToPixelsY(IntPtr hDC, float inches)
        {
            // Same as the X version, but with the vertical DPI and the Y coordinate.
            Point p = new Point(0, InchesToPixelsY(GDI.GetDeviceCaps(hDC, DeviceCapabilities.LogicalPixelsY), inches));
            GDI.DPtoLP(hDC, ref p, 1);
            return p.Y;
        }

        public static int InchesToPixelsY(int dpiY, float inches)
        {
            return (int)Math.Ceiling(dpiY * inches);
        }

        public static int PointsToPixelsX(int dpiX, float points)
        {
            return (int)Math.Round((double)InchesToPixelsX(dpiX, points/72f), 0);
        }

        public static int PointsToPixelsX(IntPtr hDC, float points)
        {
            return InchesToPixelsX(hDC, points/72f);
        }

        public static int PointsToPixelsX(Graphics g, float points)
        {
            return InchesToPixelsX(g, points/72f);
        }

        public static int PointsToPixelsY(int dpiY, float points)
        {
            return (int)Math.Round((double)InchesToPixelsY(dpiY, points/72f), 0);
        }

        public static int PointsToPixelsY(IntPtr hDC, float points)
        {
            return InchesToPixelsY(hDC, points/72f);
        }

        public static int PointsToPixelsY(Graphics g, float points)
        {
            return InchesToPixelsY(g, points/72f);
        }




    }
}
