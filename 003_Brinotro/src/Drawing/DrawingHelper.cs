using Brinotro.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Brinotro.Drawing
{
    /// <summary>
    /// Drawing routines that keep the drawn line inside the given bounds, rather than centring it
    /// on them the way GDI+ does.
    /// </summary>
    public class DrawingHelper
    {
        /// <summary>
        /// Draws a rectangle in a manner inconsistant with Graphics.DrawRectangle.
        /// </summary>
        public static void DrawRectangle(Graphics g, Color color, int lineWidth, Rectangle rect)
        {
            DrawRectangle(g, new Pen(color, lineWidth), rect);
        }

        /// <summary>
        /// Draws a rectangle in a manner inconsistant with Graphics.DrawRectangle.
        /// </summary>
        public static void DrawRectangle(Graphics g, Color color, int lineWidth, int x, int y, int width, int height)
        {
            DrawRectangle(g, color, lineWidth, new Rectangle(x, y, width, height));
        }

        /// <summary>
        /// Draws rectangle perfectly aligned with the specified Rectangle coordinates.
        /// </summary>
        public static void DrawRectangle(Graphics g, Pen pen, int x, int y, int width, int height)
        {
            DrawRectangle(g, pen, new Rectangle(x, y, width, height));
        }

        /// <summary>
        /// Draws rectangle perfectly aligned with the specified Rectangle coordinates.
        /// </summary>
        public static void DrawRectangle(Graphics g, Pen pen, Rectangle rect)
        {
            // Insets the line centre by half the pen width so the stroke stays within rect. For
            // example, a 3-pixel pen gives an offset of 1, and the width and height shrink by 3.
            int offset = (int)(pen.Width / 2f);
            Rectangle drawRect = new Rectangle(rect.X + offset, rect.Y + offset, rect.Width - (int)pen.Width, rect.Height - (int)pen.Width);
            // Each edge spans the full rect in its own direction, so the corners are filled
            // completely by the overlapping strokes.
            g.DrawLine(pen,
                new Point(rect.Left, drawRect.Top),
                new Point(rect.Right, drawRect.Top));
            g.DrawLine(pen,
                new Point(rect.Left, drawRect.Bottom),
                new Point(rect.Right, drawRect.Bottom));
            g.DrawLine(pen,
                new Point(drawRect.Left, rect.Top),
                new Point(drawRect.Left, rect.Bottom));
            g.DrawLine(pen,
                new Point(drawRect.Right, rect.Top),
                new Point(drawRect.Right, rect.Bottom));

        }

        /// <summary>
        /// Draws a Round Rectangle.  This graphic routine takes into accounting line width when describing the guide rectangle, so the line's edge  will align with your bounds rather than the outer edge of the line.
        /// </summary>
        public static void DrawRoundedRectangle(Graphics g, Pen pen, Rectangle rect, int radius)
        {
            // A copy takes the inset alignment, so the caller's pen, which may be a read-only
            // system pen, is left as it is.
            using (Pen insetPen = (Pen)pen.Clone())
            {
                insetPen.Alignment = PenAlignment.Inset;
                g.DrawPath(insetPen, RoundedRectanglePath(rect, radius));
            }
        }

        public static void FillRoundedRectangle(Graphics g, Brush brush, Rectangle rect, int radius)
        {
            g.FillPath(brush, RoundedRectanglePath(rect, radius));
        }

        /// <summary>
        /// Builds a closed outline of four corner arcs, each with a diameter of twice the radius.
        /// The right and bottom edges use Width-1 and Height-1, so the outline stays on pixels
        /// inside rect.
        /// </summary>
        protected static GraphicsPath RoundedRectanglePath(Rectangle rect, int radius)
        {
            Rectangle tangents = new Rectangle(rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
            Size tangentSize = new Size(radius * 2, radius * 2);

            GraphicsPath path = new GraphicsPath();
            // *    p1------p2
            // *    /         \
            // *  p8          p3
            // *  |             |
            // *  p7          p4
            // *   \         /
            // *    p6-----p5

            // p1 to p2 : line
            path.AddLine(new Point(rect.Left + radius, tangents.Top), new Point(rect.Right - radius, tangents.Top));

            // p2 to p3 : corner arc
            path.AddArc(new Rectangle(new Point(tangents.Right - tangentSize.Width, tangents.Top), tangentSize), 270, 90);

            // p3 to p4 : line
            path.AddLine(new Point(tangents.Right, rect.Top + radius), new Point(tangents.Right, rect.Bottom - radius));

            // p4 to p5 : corner arc
            path.AddArc(new Rectangle(new Point(tangents.Right - tangentSize.Width, tangents.Bottom - tangentSize.Height), tangentSize), 0, 90);

            // p5 to p6 : line
            path.AddLine(new Point(rect.Left + radius, tangents.Bottom), new Point(rect.Right - radius, tangents.Bottom));

            // p6 to p7 : corner arc
            path.AddArc(new Rectangle(new Point(tangents.Left, tangents.Bottom - tangentSize.Height), tangentSize), 90, 90);

            // p7 to p8 : line
            path.AddLine(new Point(tangents.Left, rect.Top + radius), new Point(tangents.Left, rect.Bottom - radius));

            // p8 to p1 : complete with start point
            path.AddArc(new Rectangle(new Point(tangents.X, tangents.Y), tangentSize), 180, 90);
            // Callers take ownership of the returned path.
            return path;
        }
    }
}
